/*
 * Holds one stored line of received text with its page, line number and time values.
 */
namespace RealtimeConnectDemoApp
{
    public class DocumentData
    {
        public int pagenum;
        public int linenum;
        public string xtime;
        public string buffer = "";
        public string timestamp = "";
    }
}
