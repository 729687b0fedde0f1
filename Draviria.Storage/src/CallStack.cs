/*
 * Looks up one method on the current call stack by its depth and returns its short class name,
 * method name and the simple name of its assembly, bundled in a CallInfo. GetMethodInfo(int)
 * builds a StackTrace and picks one frame. The two parameterless methods name the code that calls
 * them or that code's caller. All three are marked NoInlining, because a merged frame would shift
 * every index by one.
 */
using System;
using System.Reflection;

using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace Draviria.Storage
{
	/// <summary>
	/// Read-only record of one stack frame. Its values are set once by the public constructor.
	/// </summary>
	public class CallInfo
    {
		private CallInfo( ) { }

		public CallInfo(string assemblyName, string className, string methodName, MethodBase method)
        {
			this.AssemblyName = assemblyName;
			this.ClassName = className;
            this.MethodName = methodName;
            this.Method = method;
        }


        public string AssemblyName { get; private set; }

        public string ClassName { get; private set; }

        public string MethodName { get; private set; }

		/// <summary>
		/// Combines only the short class name and the method name, for example
		/// "Config.RefreshAppConfig", without namespace or assembly.
		/// </summary>
		public string MethodFullName { get { return string.Format("{0}.{1}", ClassName, MethodName); } }

        public MethodBase Method { get; private set; }
    }

    public class CallStack
    {
		private CallStack( ) { }



        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static CallInfo GetMethodInfo(int stackIndex)
        {
            // Skips this method's own frame, so index 0 means the method that called
            // GetMethodInfo(int).
            stackIndex++;

            StackTrace oStackTrace = new StackTrace();
            // The result is null when the stack is not this deep. It is also null when the frame
            // has no method or no declaring type, so callers must check for null.
            if (oStackTrace.GetFrames().Length <= stackIndex)
            {
                return null;
            }
            
            StackFrame oStackFrame = oStackTrace.GetFrame(stackIndex);
            MethodBase method = oStackFrame.GetMethod();
            
            string currentClass= string.Empty;
            string currentMethodName = string.Empty;
            string assemblyName = string.Empty;

            CallInfo info = null;

            if (method != null)
            {
                if( method.DeclaringType != null )
                {
                    string currentNamespace = method.DeclaringType.FullName;
					// Keeps the text after the last dot of the type's full name:
					// "Draviria.Storage.Config" gives "Config". For a nested type the '+' stays,
					// so the result is "AppConfiguratorEx+LoggerEx".
					currentClass = currentNamespace.Split('.')[currentNamespace.Split('.').Length - 1];
					currentMethodName = method.Name;
					// The assembly's full name starts with its simple name followed by a comma,
					// for example "Draviria.Storage, Version=...", so this keeps
					// "Draviria.Storage".
					assemblyName = method.Module.Assembly.FullName.Split(',')[0];
					info = new CallInfo(assemblyName, currentClass, currentMethodName, method);
                }
            }


            return info;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static CallInfo GetMethodInfo()
        {
            // Passing 1 gives frame 2 after the increment. Frame 0 is GetMethodInfo(int), frame 1
            // is this method, and frame 2 is whoever called this method.
            return CallStack.GetMethodInfo(1);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static CallInfo GetCallingMethodInfo()
        {
            // Passing 2 gives frame 3, which is the caller of the method that called
            // GetCallingMethodInfo.
            return CallStack.GetMethodInfo(2);
        }
    }
}
