/*
 * Plain data record for one attendee, holding identity, host, mute, camera, group and real-time
 * flags plus an icon file name.
 */
namespace BranoTix.MVVM.Model
{
    public class AttendeeModel
    {      
        public string Id {get; set;}
        public string Name { get; set; }
        public bool IsHost { get; set; }
        public bool IsMuted { get; set; }
        public bool IsAuthorizedHost { get; set; }
        public bool IsCamEnabled { get; set; }
        public string Group { get; set; }
        public bool IsRealTimeUser { get; set; }

        public string ImageSource { get; set; }
    }
}
