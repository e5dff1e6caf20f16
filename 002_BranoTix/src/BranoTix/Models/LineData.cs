/*
 * Line record whose fields, including page and line numbers, are all kept as strings.
 */
namespace BranoTix.Models
{
    public class LineData
    {
        public string text { get; set; }
        public string timestamp { get; set; }
        public string momentTime { get; set; }
        public string lineId { get; set; }
        public string pageNumber { get; set; }
        public string lineNumber { get; set; }
    }
}
