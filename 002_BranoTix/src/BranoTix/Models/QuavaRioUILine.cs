/*
 * Serializable record for one displayed line, holding several element ids, its time stamp, page
 * and line numbers as strings, and the stream text.
 */
using System;

namespace BranoTix.Models
{
    [Serializable]
    public class QuavaRioUILine
    {
        public int lineId { get; set; }
        public string id { get; set; }
        public string lineTimestampId { get; set; }
        public string iconId { get; set; }
        public string rowId { get; set; }
        public string timeId { get; set; }
        public string timestamp { get; set; }
        public string lineStreamId { get; set; }        
        public string pageLineNoId { get; set; }
        public string pageNo { get; set; }
        public string lineNo { get; set; }
        public string streamData { get; set; }
        /// <summary>
        /// Both highlight and replaced flags start as false on a new line.
        /// </summary>
        public bool isHighLight { get; set; } = false;
        public bool isReplaced { get; set; } = false;
    }
  
}
