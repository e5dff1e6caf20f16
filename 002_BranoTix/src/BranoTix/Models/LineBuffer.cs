/*
 * Mutable record for one text line with its page, line number, time stamp, ids and replace flags.
 */
using System;

namespace BranoTix.Models
{
    public class LineBuffer
    {
        public bool IsReplaced = false;
        /// <summary>
        /// Starts at -1 rather than 0, so a fresh buffer does not look like it sits at index 0.
        /// </summary>
        public int Index = -1;

        public string TimeStamp;
        public int PageNumber { get; set; }
        public int LineNumber { get; set; }
        public string LineText;
        public int LineId;
        public bool ReplaceCurrentLine { get; set; }
        
        /// <summary>
        /// Sets only text, time stamp, page and line; Index, LineId and both replace flags keep
        /// their current values.
        /// </summary>
        public void SetLineBuffer(string timeStamp, string lineText, int pageNumber, int lineNumber)
        {
            LineText = lineText;
            TimeStamp = timeStamp;
            PageNumber = pageNumber;  
            LineNumber = lineNumber;           
        }
        /// <summary>
        /// Returns its argument unchanged, not this instance.
        /// </summary>
        public LineBuffer GetLineBuffer(LineBuffer CurrentLineObj)
        {
            return CurrentLineObj;
        }

      
    }
}
