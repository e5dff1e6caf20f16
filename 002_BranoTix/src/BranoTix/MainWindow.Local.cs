/*
 * Keeps the local viewers' copy of the lines in step and saves or restores the streaming state.
 * SendUpdatedObject turns any object into JSON and sends it to each socket in allSockets, and the
 * other viewer methods here send through it. DeleteLocalSessionLine removes one entry from
 * QuavaRioUILine, moves the page and line labels up and points pageNumber/lineNumber at the freed
 * label. SaveToXML writes an RtdLocalVariables through ToXML. GenerateLocalUIBridgeData copies a
 * loaded RtdLocalVariables back into the fields, then rebuilds lData and the viewers' numbering.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using BranoTix.Models;

namespace BranoTix
{
    /// <summary>
    /// Local viewers (websocket on port 7890) and the saved session.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// No separator is added between the base directory and "Sessions", so the path is right
        /// only while BaseDirectory ends in one.
        /// </summary>
        private string SessionFilePath => $"{AppDomain.CurrentDomain.BaseDirectory}Sessions\\sessionData.xml";

        #region Local viewers

        private void ProcessLocalStreaming(LocalRealtime localRealtime)
        {
            // The LocalRealtime object is not changed here; viewers receive its JSON form.
            SendUpdatedObject(localRealtime);
        }

        /// <summary>
        /// Sends the object as JSON to every local viewer.
        /// </summary>
        private void SendUpdatedObject(object obj)
        {
            // With no viewer connected the method returns before serializing anything.
            if (allSockets.Count == 0) return;

            // The JSON is built once, outside the lock, so every viewer gets the same string.
            var jsonString = objJavaScriptSerializer.Serialize(obj);
            // The lock keeps out only code that also locks allSockets.
            lock (allSockets)
            {
                // ToList copies the list, so ForEach walks a snapshot and does not see sockets
                // added or removed during the send.
                allSockets.ToList().ForEach(s => s.Send(jsonString));
            }
        }

        private void SendToLocalClients()
        {
            // Each call sends the whole QuavaRioUILine list, not just the changed lines, together
            // with the Bridge/CaseView flag and the session id as text.
            SendUpdatedObject(new
            {
                operation = "updateLines",
                isBridge = IsBridgeStreaming,
                lines = QuavaRioUILine,
                localSessionId = LocalSessionId.ToString(),
            });
        }

        /// <summary>
        /// Takes the line out of the viewers' lines: each line after it takes the page and line number of the one before.
        /// </summary>
        private void DeleteLocalSessionLine(int index)
        {
            // An out-of-range index, such as -1 from FindIndex, changes nothing and sends nothing.
            if (index < 0 || index >= QuavaRioUILine.Count) return;

            var deletedLine = QuavaRioUILine[index];
            QuavaRioUILine.RemoveAt(index);

            // The deleted line's label is carried down the list: each later line takes the label
            // of the line before it.
            string pageNo = deletedLine.pageNo;
            string lineNo = deletedLine.lineNo;
            // Example: labels (1,24), (1,25), (2,1) with index 0 deleted leave (1,24), (1,25), and
            // the loop ends holding (2,1). If the last line is deleted, the loop does not run and
            // that line's own label is the one carried out.
            for (int i = index; i < QuavaRioUILine.Count; i++)
            {
                string nextPageNo = QuavaRioUILine[i].pageNo;
                string nextLineNo = QuavaRioUILine[i].lineNo;
                QuavaRioUILine[i].pageNo = pageNo;
                QuavaRioUILine[i].lineNo = lineNo;
                pageNo = nextPageNo;
                lineNo = nextLineNo;
            }
            // The next new line reuses the label carried out of the loop, (2,1) in the example, so
            // the numbering has no gap.
            pageNumber = Convert.ToInt32(pageNo);
            lineNumber = Convert.ToInt32(lineNo);

            // Viewers first get a delete notice carrying the removed line, then the full list from
            // SendToLocalClients.
            var obj = new { type = "bridgeData", isEdit = false, oldlineId = deletedLine.lineId, lineobject = deletedLine, isDelete = true, isForInsert = false };
            SendUpdatedObject(obj);
            SendToLocalClients();
        }

        /// <summary>
        /// Plain decimal text with no padding; DeleteLocalSessionLine and GenerateLocalUIBridgeData
        /// read it back with Convert.ToInt32, so any other format must still parse as an integer.
        /// </summary>
        private string GetPageNumber(int page)
        {
            return page.ToString();
        }

        private string GetLineNumber(int line)
        {
            return line.ToString();
        }

        #endregion

        #region Saved session

        /// <summary>
        /// Serializes to XML; the protocol's control characters are written as character references.
        /// </summary>
        private string ToXML<T>(T obj)
        {
            var xml = new StringBuilder();
            // CheckCharacters = false lets characters through that XML does not allow, such as STX
            // and ETX. Entitize also writes the line breaks inside text as references, so they
            // come back unchanged on reading.
            var settings = new XmlWriterSettings { CheckCharacters = false, NewLineHandling = NewLineHandling.Entitize, Indent = true };
            using (var writer = XmlWriter.Create(xml, settings))
            {
                // XmlSerializer needs T to be public and to have a parameterless constructor.
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
            }
            return xml.ToString();
        }

        private T FromXML<T>(string data)
        {
            // The reader also turns off character checking; otherwise the control-character
            // references written by ToXML would be rejected on load.
            using (var reader = XmlReader.Create(new StringReader(data), new XmlReaderSettings { CheckCharacters = false }))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Overwrites the whole session file on each call.
        /// </summary>
        private void SaveToXML(RtdLocalVariables localVariables)
        {
            try
            {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(SessionFilePath));
                File.WriteAllText(SessionFilePath, ToXML(localVariables));
            }
            catch (Exception ex)
            {
                // Any failure in creating the folder, serializing or writing is only logged, so
                // the caller cannot tell that the save did not happen.
                log.Info($"Exception occurred when writing session xml file : {ex}");
            }
        }

        /// <summary>
        /// Sets every streaming variable back from the saved session (the inverse of SaveCurrentSession).
        /// </summary>
        private void GenerateLocalUIBridgeData(RtdLocalVariables objRtd)
        {
            // A null LineData marks a saved empty session. Only the session id is kept, and
            // ResetVariables sets everything else.
            if (objRtd.LineData == null)
            {
                //saved empty by clear steno
                ResetVariables();
                LocalSessionId = objRtd.SessionId;
                // The session counts as restored even when it was empty.
                isSessionRestored = true;
                return;
            }

            // Assigned field by field. A streaming field left out of this list keeps whatever
            // value it had before the restore.
            _meetId = objRtd.MeetId; _timestamp = objRtd.Timestamp; _previousTimestamp = objRtd.PreviousTimestamp;
            _isNewLineWithSameTimestampDummy = objRtd.IsNewLineWithSameTimestampDummy;
            _isSkipSingleCharInPreviousLine = objRtd.IsSkipSingleCharInPreviousLine; _pageNo = objRtd.PageNumber;
            _lineNo = objRtd.LineNumber; _previousLineNo = objRtd.PreviousLineNumber; _deleteBundle = objRtd.DeleteBundle; _commandCode = objRtd.CommandCode;
            _currentTimestamp = objRtd.CurrentTimestamp;
            // The StringBuilders are rebuilt from the saved strings, and a null string gives an
            // empty builder.
            _lineData = new StringBuilder(objRtd.LineData);
            _incommingData = new StringBuilder(objRtd.IncommingData);
            _bridgeFirstLineFlag = objRtd.BridgeFirstLineFlag;
            isLineContainsChar = objRtd.IsLineContainsChar; _timestampRecorded = objRtd.TimestampRecorded;
            _startLineRecording = objRtd.StartLineRecording; _endLineFlagCounter = objRtd.EndLineFlagCounter;
            _replaceCurrentLine = objRtd.ReplaceCurrentLine; _skipCharNew = objRtd.SkipCharNew; _fileCreated = objRtd.FileCreated;
            _deletedLineTimestamp = objRtd.DeletedLineTimestamp; _sameTimestampDeleteManyTimes = objRtd.SameTimestampDeleteManyTimes;
            _defineJobFlag = objRtd.DefineJobFlag;
            _reporterNames = new StringBuilder(objRtd.ReporterNames);
            _lineId = objRtd.LineId;
            tempData = new StringBuilder(objRtd.TempData);
            firstExecutionCout = objRtd.FirstExecutionCout;
            _startLineReplace = objRtd.StartLineReplace;
            _replaceStartTimestamp = objRtd.ReplaceStartTimestamp; _replacementText = objRtd.ReplacementText; _replaceEndTimestamp = objRtd.ReplaceEndTimestamp;
            _replaceTimestampRecorded = objRtd.ReplaceTimestampRecorded; _replacedStartTimestamp = objRtd.ReplacedStartTimestamp;
            _replacedEndTimestamp = objRtd.ReplacedEndTimestamp; _useIncrementedHour = objRtd.UseIncrementedHour; _useUpdatedMinute = objRtd.UseUpdatedMinute;
            resumeRecording = objRtd.ResumeRecording; timestampWhenReplaceRecieved = objRtd.TimestampWhenReplaceRecieved; _previousMinute = objRtd.PreviousMinute;
            _incrementedHour = objRtd.IncrementedHour;
            _totalBytes = objRtd.TotalBytes; deleteCount = objRtd.DeleteCount; _receivedKb = objRtd.ReceivedKb;
            _skipFlagAfterReplaceEnd = objRtd.SkipFlagAfterReplaceEnd; replace_But_Add = objRtd.ReplaceButAdd;
            _currentLineReplacedTimestamp = objRtd.CurrentLineReplacedTimestamp;
            tCount = objRtd.TCount; isLineInsertInBetween = objRtd.IsLineInsertInBetween;
            // The lists loaded from the file are used as they are, not copied.
            lineBufferList = objRtd.LineBufferList;
            replaceBufferList = objRtd.ReplaceBufferList; yetToSend = objRtd.YetToSend;
            _previousChar = objRtd.PreviousChar; _previousByte = objRtd.PreviousByte; _isNewLineWithSameTimestamp = objRtd.IsNewLineWithSameTimestamp;
            isPreviousCharIsBackspace = objRtd.IsPreviousCharIsBackspace; _commandCodesData = objRtd.CommandCodesData;
            _commandCodesByte = objRtd.CommandCodeBytes; streamLogFilePath = objRtd.StreamLogFilePath; isStreamLogFileCreate = objRtd.IsStreamLogFileCreate;
            startRecording = objRtd.StartRecording;
            cvNewLineRecCnt = objRtd.CvNewLineRecCnt; isNewLine = objRtd.IsNewLine;
            cvLineReplaceIndex = objRtd.CvLineReplaceIndex; newLineRecievedIndex = objRtd.NewLineRecievedIndex; newLineRecievedCount = objRtd.NewLineRecievedCount;
            newLineCharCount = objRtd.NewLineCharCount; isOnlyOneCharDefineNewLine = objRtd.IsOnlyOneCharDefineNewLine; isCvFirstLine = objRtd.IsCvFirstLine;
            isCVNewLineCharIdentify = objRtd.IsCVNewLineCharIdentify;
            _listCount = objRtd.ListCount; _considerNewLine = objRtd.ConsiderNewLine;
            _ignoreCharFlag = objRtd.IgnoreCharFlag; _ignoreCharCount = objRtd.IgnoreCharCount;
            _plainTextFileFlag = objRtd.PlainTextFileFlag; flagCount = objRtd.FlagCount;
            counter = objRtd.Counter; cvLineBufferList = objRtd.CvLineBufferList; _isDeleteCaseViewLine = objRtd.IsDeleteCaseViewLine;
            _isCurrentlyRemoved = objRtd.IsCurrentlyRemoved;
            _deleteLineInCachedFile = objRtd.DeleteLineInCachedFile; _isLiveLineReplace = objRtd.IsLiveLineReplace;
            _isPreviousLineBackspace = objRtd.IsPreviousLineBackspace;
            _previousBackspaceCounter = objRtd.PreviousBackspaceCounter;
            newLineCharSetCount = objRtd.NewLineCharSetCount;
            _isNewFlagAndCharOccur = objRtd.IsNewFlagAndCharOccur;
            deleteInBetweenLine = objRtd.DeleteInBetweenLine; isLineDeleted = objRtd.IsLineDeleted;
            deletedLineIndexes = objRtd.DeletedLineIndexes; deleteLineCount = objRtd.DeleteLineCount; replaceEndIndex = objRtd.ReplaceEndIndex;
            totalLinesDeletedCount = objRtd.TotalLinesDeletedCount;
            afterDeleteBetweenLineIncrementIndexFlag = objRtd.AfterDeleteBetweenLineIncrementIndexFlag;
            afterDeleteBetweenLineIncrementIndexCount = objRtd.AfterDeleteBetweenLineIncrementIndexCount;
            isReplacementDataCollecting = objRtd.IsReplacementDataCollecting;
            replaceLineTSCount = objRtd.ReplaceLineTSCount;
            repBufLineCount = objRtd.RepBufLineCount;
            isTsRecorded = objRtd.IsTsRecorded;
            isAllowSymbol = objRtd.IsAllowSymbol;
            timestamps = objRtd.Timestamps;
            LocalSessionId = objRtd.SessionId;
            // The viewer lines are replaced whole, and the numbering below is taken from them.
            QuavaRioUILine = objRtd.QuavaRioUILine;
            isSessionRestored = true;

            //lData mirrors the line buffers, the viewers' numbering goes on after their last line
            lData = lineBufferList.Select(x => new LineData { text = x.LineText, timestamp = x.TimeStamp, lineId = x.LineId.ToString() })
                .Concat(cvLineBufferList.Select(x => new LineData { text = x.lineText })).ToList();
            // When there are no viewer lines, pageNumber and lineNumber keep the values they
            // already had.
            if (QuavaRioUILine.Count > 0)
            {
                pageNumber = Convert.ToInt32(QuavaRioUILine[QuavaRioUILine.Count - 1].pageNo);
                lineNumber = Convert.ToInt32(QuavaRioUILine[QuavaRioUILine.Count - 1].lineNo);
                AdvanceLineNumber();
            }
            log.Info("Local session restored : " + LocalSessionId);
        }

        #endregion
    }
}
