// Stand-in for Windows PowerShell's System.Management.Automation (not here): the output object
// of a command, with its members looked up by name without regard to case, as PowerShell does.
using System;
using System.Collections.Generic;

namespace System.Management.Automation
{
    public enum RunspaceMode
    {
        CurrentRunspace,
        NewRunspace
    }

    public class PSMemberInfo
    {
        public PSMemberInfo(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    public class PSMemberInfoCollection
    {
        private readonly Dictionary<string, PSMemberInfo> members = new Dictionary<string, PSMemberInfo>(StringComparer.OrdinalIgnoreCase);

        internal void Add(string name, object value)
        {
            members[name] = new PSMemberInfo(name, value);
        }

        /// <summary>
        /// Null for a name the object does not have.
        /// </summary>
        public PSMemberInfo this[string name]
        {
            get
            {
                PSMemberInfo member;
                return members.TryGetValue(name, out member) ? member : null;
            }
        }
    }

    public class PSObject
    {
        public PSObject()
        {
            Members = new PSMemberInfoCollection();
        }

        public PSMemberInfoCollection Members { get; private set; }
    }
}
