//
// STAND-IN: the Windows Runtime's view of the machine (Windows.Networking, Windows.System) cannot be
// had here.  The host names are those of this machine, and a session here is never a remote
// desktop session.  Only the members that the UWP licensing library calls are here.
//
using System.Collections.Generic;

namespace Windows.Networking
{
    /// <summary>
    /// A name of this machine on the network
    /// </summary>
    public sealed class HostName
    {
        internal HostName(string name, HostNameType type)
        {
            DisplayName = name;
            Type = type;
        }

        /// <summary>
        /// The name as shown to a user
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// The kind of name
        /// </summary>
        public HostNameType Type { get; private set; }
    }

    /// <summary>
    /// The kinds of host names
    /// </summary>
    public enum HostNameType
    {
        /// <summary>A domain name</summary>
        DomainName
    }
}

namespace Windows.Networking.Connectivity
{
    /// <summary>
    /// Information on the network
    /// </summary>
    public static class NetworkInformation
    {
        /// <summary>
        /// Return the names of this machine
        /// </summary>
        public static IReadOnlyList<HostName> GetHostNames()
        {
            return new[] { new HostName(global::System.Net.Dns.GetHostName(), HostNameType.DomainName) };
        }
    }
}

namespace Windows.System.RemoteDesktop
{
    /// <summary>
    /// The session the app runs in
    /// </summary>
    public static class InteractiveSession
    {
        /// <summary>
        /// True when the app runs in a remote desktop session (never here)
        /// </summary>
        public static bool IsRemote
        {
            get { return false; }
        }
    }
}
