/*
 * Holds one participant's meeting and session details in public fields. The only constructor fills
 * most of them from the `streamManagerByKey.meetData` object of a GraphQL response, reading each
 * member's `.Value` through dynamic access. It adds values the caller passes in: meeting id,
 * browser, OS name, guest key and IP. If any of those response members is null, the constructor
 * throws part way through and no object is returned.
 */
using GraphQL.Common.Response;
using System;

namespace BranoTix.Models
{
    public class PeerData
    {
        public string id;
        public string name;
        public string roomid;
        public string meetName;
        public string email;
        public string Acc_ID;
        public string hostId;
        public string host;

        //added for backend data
        public string createdAt;
        public string scheduledAt;
        public string endDateTime;
        public string repeatCycle;
        public bool enableJoin;
        public bool enableTwilio;

        //added for meeting logs
        public string meetingtype;
        public bool requireVerification;
        public bool isHost;
        public string userId;
        public string browserInfo;
        public string os;
        public string guestKey;
        public bool enableWebinar;
        public string accountType;
        public bool isQuickScreenShare;

        // Added for waitingroom
        public string turboBridgeLockValue;

        //added for Peopledata
        public bool isAuthorizedHost;
        public bool enableWaitingRoom;
        public bool enableMediaServer;
        public string maxAttendees;
        public string group;
        public string guestEmail;
        public string guestPermissions;
        public string ipAddress;
        public bool isRealTimeUser;

        //to validate MicCam status
        public bool micStatus = false, camStatus = false;
        #region Realtime user constructor

        public PeerData(GraphQLResponse queryResponse, String meetId, string browser, string windowsName, string guestKey, string ip)
        {
            // A fixed tag for this kind of join, not the user's identity, which is stored in
            // `name` and `userId`.
            id = "joinRealtimeUser";
            // `name` takes the response's `userId`, not a display name, so `name` and `userId`
            // always hold the same text after construction.
            name = queryResponse.Data.streamManagerByKey.meetData.userId.Value.ToString();
            roomid = meetId;
            meetName = queryResponse.Data.streamManagerByKey.meetData.meetName.Value.ToString();
            email = queryResponse.Data.streamManagerByKey.meetData.email.Value.ToString();
            Acc_ID = queryResponse.Data.streamManagerByKey.meetData.Acc_ID.Value.ToString();
            hostId = queryResponse.Data.streamManagerByKey.meetData.hostId.Value.ToString();
            host = queryResponse.Data.streamManagerByKey.meetData.host.Value.ToString();

            //added for backend
            createdAt = queryResponse.Data.streamManagerByKey.meetData.createdAt.Value.ToString();
            scheduledAt = queryResponse.Data.streamManagerByKey.meetData.scheduledAt.Value.ToString();
            endDateTime = queryResponse.Data.streamManagerByKey.meetData.endDateTime.Value.ToString();
            repeatCycle = queryResponse.Data.streamManagerByKey.meetData.repeatCycle.Value.ToString();
            // `Convert.ToBoolean` takes the raw value. A bool passes through, "True" or "false" in
            // any case is parsed, a null value gives false, and any other string throws
            // `FormatException`.
            enableJoin = Convert.ToBoolean(queryResponse.Data.streamManagerByKey.meetData.enableJoin.Value);
            enableTwilio = Convert.ToBoolean(queryResponse.Data.streamManagerByKey.meetData.enableTwilio.Value);
            // Always "peer" here, whatever the response says about the meeting.
            meetingtype = "peer";
            requireVerification = Convert.ToBoolean(queryResponse.Data.streamManagerByKey.meetData.requireVerification.Value);
            isHost = Convert.ToBoolean(queryResponse.Data.streamManagerByKey.meetData.isHost.Value);
            userId = queryResponse.Data.streamManagerByKey.meetData.userId.Value.ToString();
            browserInfo = browser;
            os = windowsName;
            this.guestKey = guestKey;
            enableWebinar = Convert.ToBoolean(queryResponse.Data.streamManagerByKey.meetData.enableWebinar.Value);
            accountType = queryResponse.Data.streamManagerByKey.meetData.accountType.Value.ToString();

            //added for peopledata
            enableWaitingRoom = Convert.ToBoolean(queryResponse.Data.streamManagerByKey.meetData.enableWaitingRoom.Value);
            enableMediaServer = Convert.ToBoolean(queryResponse.Data.streamManagerByKey.meetData.enableMediaServer.Value);
            group = queryResponse.Data.streamManagerByKey.meetData.group.Value.ToString();
            guestEmail = queryResponse.Data.streamManagerByKey.meetData.guestEmail.Value.ToString();
            guestPermissions = queryResponse.Data.streamManagerByKey.meetData.guestPermissions.Value.ToString();

            ipAddress = ip;
            // Set true only by this constructor, so it marks objects built from the real-time join
            // response.
            isRealTimeUser = true;

        }
        #endregion
    }
}
