/*
 * Finds message text by key in the compiled resources embedded in the key's own assembly.
 * GetManagers builds one ResourceManager per embedded resource the first time an assembly is seen,
 * and caches the set in a static map that all threads share under a lock. Both GetString overloads
 * look up key.ToString(), so for an enum key the member name is the resource name. A missing or
 * empty text becomes an exception from HiExceptionHelper.
 */
using System.Reflection;
using System.Resources;
using Draviria.Storage.Messages;
using System.Collections.Generic;

namespace Draviria.Storage
{
  public class HiResourceManager
  {
    public static string GetString<K>(K key)
    {
      Dictionary<string, ResourceManager> managers = GetManagers(key);
      if (managers == null)
      {
        return null;
      }

      string retVal = null;
      foreach (ResourceManager manager in managers.Values)
      {
        // Catalogs are tried in the dictionary's enumeration order, and the first non-null text
        // wins.
        retVal = manager.GetString(key.ToString());
        if (retVal != null)
        {
          break;
        }
      }

      // An empty string also counts as not found: a manager that returns "" ends the loop, and the
      // method then throws.
      if (string.IsNullOrEmpty(retVal))
      {
        throw HiExceptionHelper.MakeException(MessageID.ERR_MESSAGE_NOT_FOUND_2, key.ToString(), key.GetType().Assembly.GetName().FullName);
      }
      return retVal;
    }


    public static string GetString<K>(K key, string catalogName)
    {
      Dictionary<string, ResourceManager> managers = GetManagers(key);

      ResourceManager manager = null;
      string retVal = null;
      // With an unknown catalog name, retVal stays null, and the throw below reports the key, the
      // assembly and the catalog.
      if (managers.TryGetValue(catalogName, out manager))
      {
        retVal = manager.GetString(key.ToString());
      }

      if (string.IsNullOrEmpty(retVal))
      {
        throw HiExceptionHelper.MakeException(MessageID.ERR_MESSAGE_NOT_FOUND_3, key.ToString(), key.GetType().Assembly.GetName().FullName, catalogName);
      }
      return retVal;
    }

    /// <summary>
    /// Maps each assembly to its catalogs, keyed by resource base name; the map is also the lock
    /// object.
    /// </summary>
    static Dictionary<Assembly, Dictionary<string, ResourceManager>> m_Assemblies = new Dictionary<Assembly, Dictionary<string, ResourceManager>>();

    private static Dictionary<string, ResourceManager> GetManagers<K>(K key)
    {
      Dictionary<string, ResourceManager> managers = null;
      Assembly assembly = key.GetType().Assembly;
      // Lookup and build sit under one lock, so two threads cannot build the same assembly's set
      // at the same time.
      lock (m_Assemblies)
      {
        if (!m_Assemblies.TryGetValue(assembly, out managers))
        {
          managers = new Dictionary<string, ResourceManager>();

          int len = ".resources".Length;
          string[] names = assembly.GetManifestResourceNames();
          foreach (string n in names)
          {
            // Other embedded files are skipped. The suffix is then cut:
            // "Draviria.Storage.Resources.Resource2012.resources" becomes
            // "Draviria.Storage.Resources.Resource2012", the base name ResourceManager expects.
            if (!n.EndsWith(".resources"))
            {
              continue;
            }
            string resName = n.Substring(0, n.Length - len);
            // A repeated base name replaces the earlier manager.
            managers[resName] = new ResourceManager(resName, assembly);
            m_Assemblies[assembly] = managers;
          }
        }
      }

      return managers;
    }
  } //class HiResourceManager
} //namespace Draviria.Storage
