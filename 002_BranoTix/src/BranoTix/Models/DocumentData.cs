/*
 * Page and line position plus time strings; Buffer and TimeStamp start as empty strings, not null.
 */
using System;

namespace BranoTix.Models
{
    public class DocumentData
    {
        public int PageNumber;
        public int LineNumber;        
        public string XTime;
        public string Buffer = "";
        public string TimeStamp = "";
    }
}
