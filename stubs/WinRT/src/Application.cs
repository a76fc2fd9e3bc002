//
// STAND-IN: the UWP app model (Windows.UI.Xaml.Application and the resource loader of
// Windows.ApplicationModel.Resources) cannot be had here.  The program playing the app creates an
// Application; the string resources of an assembly are its embedded "<map>.resw" file (the XML of a
// .resw).  Only the members that the UWP licensing library calls are here.
//
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.UI.Xaml;

namespace Windows.UI.Xaml
{
    /// <summary>
    /// The app: the program creates it when it starts
    /// </summary>
    public class Application
    {
        /// <summary>
        /// Create the app, which becomes the current one
        /// </summary>
        public Application()
        {
            Current = this;
        }

        /// <summary>
        /// The running app
        /// </summary>
        public static Application Current { get; private set; }

        /// <summary>
        /// End the app
        /// </summary>
        public void Exit()
        {
            global::System.Environment.Exit(0);
        }
    }
}

namespace Windows.ApplicationModel.Resources
{
    /// <summary>
    /// The strings of a resource map
    /// </summary>
    public sealed class ResourceLoader
    {
        private Dictionary<string, string> _strings = new Dictionary<string, string>();

        private ResourceLoader(Assembly assembly, string map)
        {
            global::System.IO.Stream stream = (assembly == null) ? null : assembly.GetManifestResourceStream(map + ".resw");
            if (stream == null) throw new global::System.ArgumentException("ResourceMap Not Found: " + map);
            using (stream)
            {
                foreach (XElement data in XDocument.Load(stream).Root.Elements("data"))
                {
                    _strings[(string)data.Attribute("name")] = (string)data.Element("value");
                }
            }
        }

        /// <summary>
        /// Return the resource map of the app of the given name
        /// </summary>
        public static ResourceLoader GetForCurrentView(string name)
        {
            return new ResourceLoader(Application.Current.GetType().Assembly, name);
        }

        /// <summary>
        /// Return a resource map named "&lt;assembly name&gt;/&lt;map&gt;"
        /// </summary>
        public static ResourceLoader GetForViewIndependentUse(string name)
        {
            string[] parts = name.Split('/');
            Assembly assembly = global::System.AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == parts[0]);
            return new ResourceLoader(assembly, parts[1]);
        }

        /// <summary>
        /// Return a string of the map ("" if it has none of that name)
        /// </summary>
        public string GetString(string resource)
        {
            string value;
            return _strings.TryGetValue(resource, out value) ? value : "";
        }
    }
}
