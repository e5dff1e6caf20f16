/*
 * Message record for one realtime action, carrying credentials, session and device details, and a
 * line's int id, string page and line numbers, and stream text.
 */
namespace BranoTix.Models
{
    public  class LocalRealtime
    {
        public string action { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
        public int lineId { get; set; }
        public string pageNumber { get; set; }
        public string lineNumber { get; set; }
        public string stream { get; set; }      
        public bool isNewLine { get; set; }
        public bool isClearSteno { get; set; } = false;
        public string sessionId { get; set; }
        public string deviceModel { get; set; }
        public string deviceOs { get; set; }
    }
}
