/*
 * Keeps two observable attendee lists: Attendees is rebuilt in full from a session participant
 * list, while LocalAttendees is changed one entry at a time by adding or removing by id.
 */
using BranoTix.MVVM.Model;
using BranoTix.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace BranoTix.MVVM.ViewModel
{
    public class AttendeeViewModel : Window
    {
        public ObservableCollection<AttendeeModel> Attendees { get; set; }
        public ObservableCollection<AttendeeModel> LocalAttendees { get; set; }
        public AttendeeViewModel()
        {
            Attendees = new ObservableCollection<AttendeeModel>();
            LocalAttendees = new ObservableCollection<AttendeeModel>();

        }

        public  void AddRemoveAttendees(List<PraticipantsList> currentSessionUsers)
        {
            // Invoke runs the whole rebuild synchronously on this window's UI thread, because
            // WPF-bound ObservableCollections must be changed from the thread that owns them.
            Dispatcher.Invoke(() =>
            {
                Attendees.Clear();
               

                foreach (var item in currentSessionUsers)
                {
                    AttendeeModel attendee = new AttendeeModel()
                    {
                        Name = item.displayName,
                        IsHost = item.isHost,
                        IsMuted = item.isMuted,
                        IsCamEnabled = item.isCamEnabled,
                        Group = item.group,
                        IsRealTimeUser = item.isRealTimeUser,
                        ImageSource = item.isRealTimeUser ? "icon.ico" : "user.ico"
                    };

                    Attendees.Add(attendee);

                }


            });


        }

        /// <summary>
        /// A blank id means add, so a non-null attendee is appended. A non-blank id means remove:
        /// the first entry with that Id is removed, the attendee argument is ignored, and no match
        /// leaves the list unchanged.
        /// </summary>
        public void AddRemoveLocalAttendees(AttendeeModel attendee, string id = "")
        {
            if (attendee != null && string.IsNullOrWhiteSpace(id))
                LocalAttendees.Add(attendee);

            if (!string.IsNullOrWhiteSpace(id))
            {
                var index = LocalAttendees.ToList().FindIndex(x => x.Id == id);
                if (index > -1)
                    LocalAttendees.RemoveAt(index);
            }
        }

    }
}
