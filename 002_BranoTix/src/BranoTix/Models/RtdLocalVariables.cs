using System.Collections.Generic;
namespace BranoTix.Models
{
    /*
     * This class is used to use a single record for indivisual stenotype machine, and 
     * these variables are used to handle the recording.
     */
    public class RtdLocalVariables
    {
        #region Variables
        /// <summary>
        /// Protocol session id
        /// </summary>
        public int SessionId { get; set; }

        /// <summary>
        /// meetId of the running job to assosiate with the local variables
        /// </summary>
        public string MeetId { get; set; }

        /// <summary>
        /// Timestamp of the streamed data
        /// </summary>
        public string Timestamp { get; set; }

        /// <summary>
        /// PreviousTimestamp stored before getting any new data in the variable
        /// </summary>
        public string PreviousTimestamp { get; set; }

        /// <summary>
        /// PageNumber of the page in which particular data is streamed
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// LineNumber of the line in which the data is typed
        /// </summary>
        public int LineNumber { get; set; }

        /// <summary>
        /// PreviousLineNumber saved before setting the LineNumber to zero when new page is received
        /// </summary>
        public int PreviousLineNumber { get; set; }

        /// <summary>
        /// DeleteBundle
        /// </summary>
        public bool DeleteBundle { get; set; }

        /// <summary>
        /// CommandCode received 
        /// </summary>
        public string CommandCode { get; set; }

        /// <summary>
        /// CurrentTimestamp
        /// </summary>
        public string CurrentTimestamp { get; set; }

        /// <summary>
        /// LineData
        /// </summary>
        public string LineData { get; set; }

        /// <summary>
        /// IncommingData
        /// </summary>
        public string IncommingData { get; set; }

        /// <summary>
        /// Flag used to receive the first line from bridge protocol after Page is cleared
        /// </summary>
        public bool BridgeFirstLineFlag { get; set; }

        /// <summary>
        /// IsLineContainsChar
        /// </summary>
        public bool IsLineContainsChar { get; set; }

        /// <summary>
        /// TimestampRecorded
        /// </summary>
        public int TimestampRecorded { get; set; }

        /// <summary>
        /// StartLineRecording
        /// </summary>
        public bool StartLineRecording { get; set; }

        /// <summary>
        /// EndLineFlagCounter
        /// </summary>
        public int EndLineFlagCounter { get; set; }

        /// <summary>
        /// Replacing current line in CaseView
        /// </summary>
        public bool ReplaceCurrentLine { get; set; }

        /// <summary>
        /// Skip next char if \r comes after \n
        /// </summary>
        public bool SkipCharNew { get; set; }

        /// <summary>
        /// Flag to be used for web socket
        /// </summary>
        public bool FileCreated { get; set; }

        /// <summary>
        /// DeletedLineTimestamp
        /// </summary>
        public string DeletedLineTimestamp { get; set; }

        /// <summary>
        /// SameTimestampDeleteManyTimes
        /// </summary>
        public int SameTimestampDeleteManyTimes { get; set; }

        /// <summary>
        /// Flag to define the status of the job, true if defined otherwise false
        /// </summary>
        public bool DefineJobFlag { get; set; }

        /// <summary>
        /// No member of this class has an initializer. A new instance therefore starts with strings
        /// and lists null, numbers 0 and flags false, and callers must set any other starting
        /// state.
        /// </summary>
        public string ReporterNames { get; set; }

        /// <summary>
        /// The default 0 is also a usable index value, so 0 alone cannot show that no line id has
        /// been assigned.
        /// </summary>
        public int LineId { get; set; }

        public string TempData { get; set; }

        /// <summary>
        /// This starts at 0 on every new instance, so any count kept here restarts whenever the
        /// record is recreated.
        /// </summary>
        public int FirstExecutionCout { get; set; }

        /// <summary>
        /// This starts as 0x00, so before any byte is stored it compares equal to a received NUL
        /// byte.
        /// </summary>
        public byte PreviousByte { get; set; }

        #region ReplaceLine Variables

        /// <summary>
        /// Flag to start replace line
        /// </summary>
        public bool StartLineReplace { get; set; }

        /// <summary>
        /// ReplaceStartTimestamp
        /// </summary>
        public string ReplaceStartTimestamp { get; set; }

        /// <summary>
        /// ReplacementText
        /// </summary>
        public string ReplacementText { get; set; }

        /// <summary>
        /// ReplaceEndTimestamp
        /// </summary>
        public string ReplaceEndTimestamp { get; set; }

        /// <summary>
        /// ReplaceTimestampRecorded
        /// </summary>
        public int ReplaceTimestampRecorded { get; set; }

        /// <summary>
        /// ReplacedStartTimestamp
        /// </summary>
        public string ReplacedStartTimestamp { get; set; }

        /// <summary>
        /// ReplacedEndTimestamp
        /// </summary>
        public string ReplacedEndTimestamp { get; set; }

        /// <summary>
        /// Flag to use incremented hour while replacing hour
        /// </summary>
        public bool UseIncrementedHour { get; set; }

        /// <summary>
        /// Flag to use updated minute while replacing minute
        /// </summary>
        public bool UseUpdatedMinute { get; set; }

        /// <summary>
        /// Flag to stop recording hour and minut while data is being recovered
        /// </summary>
        public bool ResumeRecording { get; set; }

        /// <summary>
        /// TimestampWhenReplaceRecieved
        /// </summary>
        public string TimestampWhenReplaceRecieved { get; set; }

        /// <summary>
        /// PreviousMinute
        /// </summary>
        public string PreviousMinute { get; set; }

        /// <summary>
        /// IncrementedHour
        /// </summary>
        public string IncrementedHour { get; set; }

        /// <summary>
        /// TotalBytes
        /// </summary>
        public int TotalBytes { get; set; }

        /// <summary>
        /// DeleteCount
        /// </summary>
        public int DeleteCount { get; set; }

        /// <summary>
        /// ReceivedKb
        /// </summary>
        public string ReceivedKb { get; set; }

        /// <summary>
        /// Skip next line flag if end flag is received together with the newline flag
        /// </summary>
        public bool SkipFlagAfterReplaceEnd { get; set; }

        /// <summary>
        /// Replace but add new line in CaseView
        /// </summary>
        public bool ReplaceButAdd { get; set; }

        /// <summary>
        /// CurrentLineReplacedTimestamp required to re-process line correctly
        /// </summary>
        public string CurrentLineReplacedTimestamp { get; set; }

        /// <summary>
        /// TCount maintained to shift timestamp chars
        /// </summary>
        public int TCount { get; set; }

        /// <summary>
        /// IsLineInsertInBetween
        /// </summary>
        public bool IsLineInsertInBetween { get; set; }
        #endregion

        /// <summary>
        /// Define the Line list length to 25 using List as circular queue
        /// </summary>        
        public List<LineBuffer> LineBufferList { get; set; }

        /// <summary>
        /// Define the Replace Line list length to 25 using List as circular queue
        /// </summary>        
        public List<LineBuffer> ReplaceBufferList { get; set; }

        /// <summary>
        /// Define lines data of the line UI to use when ElementPath is sent in peridic updates
        /// </summary>
        public List<QuavaRioUILine> QuavaRioUILine { get; set; }

        /// <summary>
        /// This is null until assigned, so calling Add or Count on a fresh instance throws
        /// NullReferenceException.
        /// </summary>
        public List<string> YetToSend { get; set; }

        /// <summary>
        /// This starts as '\0', so the first comparison against a real character finds no earlier
        /// character.
        /// </summary>
        public char PreviousChar { get; set; }

        public bool IsNewLineWithSameTimestamp { get; set; }

        /// <summary>
        /// This tracks the previous character. IsPreviousLineBackspace is a separate flag and has
        /// to be reset on its own.
        /// </summary>
        public bool IsPreviousCharIsBackspace { get; set; }

        /// <summary>
        /// The text form is held apart from CommandCodeBytes, and updating one does not update the
        /// other.
        /// </summary>
        public string CommandCodesData { get; set; }

        /// <summary>
        /// Like the other lists here, this is null until assigned.
        /// </summary>
        public List<byte> CommandCodeBytes { get; set; }

        /// <summary>
        /// This is null until a path is set. IsStreamLogFileCreate is kept separately and is not
        /// derived from this value.
        /// </summary>
        public string StreamLogFilePath { get; set; }

        public bool IsStreamLogFileCreate { get; set; }

        /// <summary>
        /// This is false on a new instance, so recording stays off until it is set explicitly.
        /// </summary>
        public bool StartRecording { get; set; }

        /// <summary>
        /// Variables to use while receiving Caseview data which does not contain any newline and timestamps in between
        /// </summary>
        public int CvNewLineRecCnt { get; set; }

        public bool IsNewLine { get; set; }

        /// <summary>
        /// As with LineId, the default 0 is a valid list index, so it cannot be told apart from an
        /// unset value.
        /// </summary>
        public int CvLineReplaceIndex { get; set; }

        /// <summary>
        /// Flag to check whether new line block is started / /received / done in caseview, separtely for 3 new line chars defined in CaseView
        /// </summary>
        public int NewLineRecievedIndex { get; set; }

        public int NewLineRecievedCount { get; set; }

        public int NewLineCharCount { get; set; }

        public bool IsOnlyOneCharDefineNewLine { get; set; }

        /// <summary>
        /// This is false by default even though a fresh instance has received no lines yet.
        /// First-line handling needs it set to true explicitly.
        /// </summary>
        public bool IsCvFirstLine { get; set; }

        public bool IsCVNewLineCharIdentify { get; set; }

        /// <summary>
        /// Define the list length to 25 using List to check cv new line started once a while, deleting from start and adding to the end 
        /// </summary>
        public int ListCount { get; set; }

        public bool ConsiderNewLine { get; set; }

        public bool IgnoreCharFlag { get; set; }

        /// <summary>
        /// This is paired with IgnoreCharFlag but not tied to it, so clearing the flag leaves this
        /// count unchanged.
        /// </summary>
        public int IgnoreCharCount { get; set; }

        /// <summary>
        /// To check if file is newly created and there is no particular data of job when test file is opened in SadPC. Fixed to check for TCount 
        /// </summary>
        public bool PlainTextFileFlag { get; set; }

        public int FlagCount { get; set; }

        /// <summary>
        /// This starts at 0. Int arithmetic is unchecked by default, so counting past int.MaxValue
        /// wraps to a negative value.
        /// </summary>
        public int Counter { get; set; }

        /// <summary>
        /// Define the Replace Line list length to 25 using List as circular queue
        /// </summary>        
        public List<CVLineBuffer> CvLineBufferList { get; set; }

        #region Caseview Edison Redeclaring

        /// <summary>
        /// Flag to check wheter 029 is received which is must for linedeleted command
        /// </summary>
        public bool IsDeleteCaseViewLine { get; set; }

        /// <summary>
        /// To track if recently line is created (029 timestamp) and then immediately line id deleted (same timestamp)
        /// </summary>
        public bool IsCurrentlyRemoved { get; set; }

        /// <summary>
        /// Delete line from the cached file
        /// </summary>
        public bool DeleteLineInCachedFile { get; set; }

        /// <summary>
        /// Check whether this flag has been set from line replace command
        /// </summary>
        public bool IsLiveLineReplace { get; set; }

        public bool IsPreviousLineBackspace { get; set; }

        /// <summary>
        /// Count for received backspace in current timestamp
        /// </summary>
        public int PreviousBackspaceCounter { get; set; }

        /// <summary>
        /// To count to see whether all 3 new line chars are defined, resetting between the timestamps.
        /// </summary>
        public int NewLineCharSetCount { get; set; }

        /// <summary>
        /// Check whenther new line flag and chars both comes in same set
        /// </summary>
        public bool IsNewFlagAndCharOccur { get; set; }
        #endregion

        /// <summary>
        /// Delete the lines between start and end
        /// </summary>
        public bool DeleteInBetweenLine { get; set; }

        /// <summary>
        /// This flag is independent of DeletedLineIndexes, and that list stays null until assigned
        /// even when this flag is true.
        /// </summary>
        public bool IsLineDeleted { get; set; }

        /// <summary>
        /// This holds the lines index to get 
        /// </summary>
        public List<int> DeletedLineIndexes { get; set; }

        /// <summary>
        /// Holds the number of lines deleted while bypassing flag
        /// </summary>
        public int DeleteLineCount { get; set; }

        /// <summary>
        /// End line index of the replace flag to use to update the total lines deleted count
        /// </summary>
        public int ReplaceEndIndex { get; set; }

        /// <summary>
        /// To keep track of number of lines deleted from the start so far
        /// </summary>
        public int TotalLinesDeletedCount { get; set; }

        /// <summary>
        /// Flag to stop incrementing index once replace 2m2a line is completed
        /// </summary>
        public bool AfterDeleteBetweenLineIncrementIndexFlag { get; set; }

        /// <summary>
        /// Count to maintain the lines after delete between flag commands which will be used to decrement index rather than taking UsedLineCount from buffer which will be incorrect
        /// </summary>
        public int AfterDeleteBetweenLineIncrementIndexCount { get; set; }

        /// <summary>
        /// To keep track whether next data is received before or after Replace flat
        /// </summary>
        public bool IsReplacementDataCollecting { get; set; }

        /// <summary>
        /// ReplaceLineTSCount
        /// </summary>
        public int ReplaceLineTSCount { get; set; }

        /// <summary>
        /// RepBufLineCount
        /// </summary>
        public int RepBufLineCount { get; set; }

        /// <summary>
        /// Flag to check if timestamp is recorded for the current set of data which will be used to skip timestamp of the next set until 0x03 is received. 
        /// Sometimes if timestamps are received without any data in between, all the tsss are recorded as single timestamp
        /// </summary>
        public bool IsTsRecorded { get; set; }

        /// <summary>
        /// Flag to check if data starts with symbol which is the condition to create new line for timestamp and data when it has 16m
        /// </summary>
        public bool IsAllowSymbol { get; set; }

        /// <summary>
        /// List to hold all the timestamps rendered into UI
        /// </summary>
        public List<RenderedTimestamps> Timestamps { get; set; }


        /// <summary>
        /// This is separate from IsNewLineWithSameTimestamp and IsNewLine, and setting one flag
        /// leaves the others unchanged.
        /// </summary>
        public bool IsNewLineWithSameTimestampDummy { get; set; }

        public bool IsSkipSingleCharInPreviousLine { get; set; }
        #endregion
    }
}
