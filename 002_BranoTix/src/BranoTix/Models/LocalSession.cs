/*
 * Serializable session record listing its users; each LocalUser keeps connect and leave times as
 * strings along with device and version text.
 */
using System;
using System.Collections.Generic;

namespace BranoTix.Models
{
    //used to for Realtime Session Info
    [Serializable]
    public class LocalSession
    {
        public string SessionId { get; set; }
        public string SessionDate { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until a caller assigns a list.
        /// </summary>
        public List<LocalUser> Users { get; set; }
    }

    [Serializable]
    public class LocalUser
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ConnectTime { get; set; }
        public string LeaveTime { get; set; }

        public string Device { get; set; }
        public string Version { get; set; }

    }
}
