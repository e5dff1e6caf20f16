/*
 * Holds one participant's state as plain settable properties: identity, host, mute, camera,
 * hand-raised and real-time flags, plus group, room and meeting names.
 */
namespace BranoTix.Models
{
    /*
     * This class is used to hold PraticipantsList details
     */
    public class PraticipantsList
    {
        public string _id { get; set; }

        public string name { get; set; }

        public bool isHost { get; set; }

        public bool isMuted { get; set; }

        public bool isCamEnabled { get; set; }

        public string group { get; set; }

        public bool isHandRaised { get; set; }

        public bool isRealTimeUser { get; set; }

        public string roomId { get; set; }

        public string meetName { get; set; }

        /// <summary>
        /// Set independently of name; nothing here derives one from the other.
        /// </summary>
        public string displayName { get; set; }
    }
}
