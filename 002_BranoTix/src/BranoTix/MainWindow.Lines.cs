using System;
using System.Linq;
using BranoTix.Models;

namespace BranoTix
{
    /// <summary>
    /// Line helpers of the Bridge and CaseView streaming code.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Characters to step over for the Bridge command whose STX (0x02) stands at index: none for the
        /// commands that the streaming code reads itself, else the command letter and its arguments up to the ETX (0x03).
        /// </summary>
        private int GetSkipCharCount(int index, string data)
        {
            if (index + 1 >= data.Length || Commands.Contains(data[index + 1]))
                return 0;

            int etxIndex = data.IndexOf('\u0003', index + 1);
            return (etxIndex > -1 ? etxIndex : data.Length) - index - 1;
        }

        #region Replace lookups

        /// <summary>
        /// Index of the line with the timestamp, -1 when no line has it. A replace starts at the first line
        /// of its start timestamp; the writer goes on after it at the last line of a timestamp; a replace
        /// ends just after the last line of its end timestamp (an exclusive bound).
        /// </summary>
        private int GetReplacementIndex(string timestamp, bool isStartLine, bool isFirstLine)
        {
            if (string.IsNullOrEmpty(timestamp))
                return -1;

            if (isStartLine && isFirstLine)
                return lineBufferList.FindIndex(x => x.TimeStamp == timestamp);

            int lastIndex = lineBufferList.FindLastIndex(x => x.TimeStamp == timestamp);
            return isStartLine || lastIndex == -1 ? lastIndex : lastIndex + 1;
        }

        /// <summary>
        /// Index of the line that the first replacement line replaces or goes before, -1 when every line is earlier.
        /// </summary>
        private int FindIndexToReplaceOrInsert()
        {
            return replaceBufferList.Count > 0 ? GetIndexByUsingTicks(replaceBufferList[0].TimeStamp) : -1;
        }

        /// <summary>
        /// Index of the first line whose time is not before the timestamp, -1 when there is none.
        /// </summary>
        private int GetIndexByUsingTicks(string timestamp)
        {
            DateTime time;
            if (!DateTime.TryParse(timestamp, out time))
                return -1;

            return lineBufferList.FindIndex(x => DateTime.TryParse(x.TimeStamp, out DateTime lineTime) && lineTime.Ticks >= time.Ticks);
        }

        /// <summary>
        /// Moves the start of a replace to the line that has the first replacement line's timestamp, when one follows.
        /// </summary>
        private int CheckSameTimestampInFirstReplacementLine(int startIndex)
        {
            if (replaceBufferList.Count == 0 || startIndex >= lineBufferList.Count)
                return startIndex;

            string timestamp = replaceBufferList[0].TimeStamp;
            if (lineBufferList[startIndex].TimeStamp == timestamp)
                return startIndex;

            int index = lineBufferList.FindIndex(startIndex, x => x.TimeStamp == timestamp);
            return index > -1 ? index : startIndex;
        }

        private bool GetIsDifferentData(int lineIndex, int replaceIndex)
        {
            return lineBufferList[lineIndex].LineText != replaceBufferList[replaceIndex].LineText;
        }

        #endregion

        #region Viewers' copy of the lines

        /// <summary>
        /// The live line updated, or added when a new timestamp (or a new line with the same timestamp) starts;
        /// left alone while a refresh is being collected (it is applied at E).
        /// </summary>
        private void SetLiveStreamLine(string timestamp, string text)
        {
            if (_startLineReplace)
                return;

            var lastLine = QuavaRioUILine.LastOrDefault();

            if (lastLine != null && lastLine.timestamp == timestamp && !_isNewLineWithSameTimestamp)
            {
                lastLine.streamData = text;
                return;
            }

            QuavaRioUILine.Add(new QuavaRioUILine
            {
                lineId = _lineId,
                id = string.Format("lineTimestamp-{0}key", _lineId),
                lineTimestampId = string.Format("lineTimestamp-{0}", _lineId),
                iconId = string.Format("iconId-{0}", _lineId),
                rowId = string.Format("{0}:{1}", timestamp, _lineId),
                timeId = string.Format("{0}:{1}highlight", timestamp, _lineId),
                timestamp = timestamp,
                lineStreamId = string.Format("lineStream-{0}", _lineId),
                pageLineNoId = string.Format("pageLineNoId-{0}", _lineId),
                pageNo = GetPageNumber(pageNumber),
                lineNo = GetLineNumber(lineNumber),
                streamData = text
            });
            AdvanceLineNumber();
        }

        private void AdvanceLineNumber()
        {
            lineNumber++;
            if (lineNumber == 26)
            {
                pageNumber++;
                lineNumber = 1;
            }
        }

        private void SetReplaceLine(int lineId, string timestamp, string text)
        {
            var line = QuavaRioUILine.FirstOrDefault(x => x.lineId == lineId);
            if (line == null) return;

            line.timestamp = timestamp;
            line.rowId = string.Format("{0}:{1}", timestamp, lineId);
            line.timeId = string.Format("{0}:{1}highlight", timestamp, lineId);
            line.streamData = text;
            line.isReplaced = true;
        }

        /// <summary>
        /// Takes a dropped line off the viewers' screens, local and remote. A line that never reached
        /// lineBufferList is the live line.
        /// </summary>
        private void RemoveBridgeLine(LineBuffer line)
        {
            int index = lineBufferList.IndexOf(line);
            int lineId = index > -1 ? line.LineId : _lineId;

            int uiIndex = QuavaRioUILine.FindIndex(x => x.lineId == lineId);
            if (uiIndex > -1)
                DeleteLocalSessionLine(uiIndex);

            if (socket != null && _clientSocketConnected)
                socket.Emit("deleteBetweenLine", _meetId + "@" + (index > -1 ? index : lineBufferList.Count) + "@" + lineId);

            log.Info($"Removed bridge line {lineId} : {line.LineText}");
        }

        #endregion

        #region Replace

        /// <summary>
        /// A replace whose start is in no line: the replacement lines are added as new lines.
        /// </summary>
        private void ReplaceAddNewLine()
        {
            for (int x = 0; x < replaceBufferList.Count; x++)
            {
                var replaceLine = replaceBufferList[x];
                if (x > 0) _isNewLineWithSameTimestamp = replaceBufferList[x - 1].TimeStamp == replaceLine.TimeStamp;

                var data = replaceLine.TimeStamp + "-" + _isNewLineWithSameTimestamp.ToString() + "-" + _meetId + "-" + replaceLine.LineText;
                SetLiveStreamLine(replaceLine.TimeStamp, replaceLine.LineText);
                SendToSocket(data, "", false, true);
                _isNewLineWithSameTimestamp = false;

                LineBuffer newLine = new LineBuffer();
                newLine.SetLineBuffer(replaceLine.TimeStamp, replaceLine.LineText, replaceLine.PageNumber, replaceLine.LineNumber);
                newLine.LineId = _lineId;
                _lineId++;
                lineBufferList.Add(newLine);
                AddToList(newLine, -1);
                SendDbCalls(new { type = "push", meetId = _meetId, text = newLine.LineText, timestamp = newLine.TimeStamp, lineId = newLine.LineId });
                timestamps.Add(new RenderedTimestamps { Timestamp = newLine.TimeStamp, IndexNo = newLine.LineId });

                timestampWhenReplaceRecieved = newLine.TimeStamp;
            }
        }

        /// <summary>
        /// The define-job reporter names: oldText replaced by newText in the line, sent like any replaced line.
        /// </summary>
        private void ReplaceLineInBufferList(string oldText, string newText, int lineId, int index)
        {
            var line = lineBufferList[index];
            line.LineText = line.LineText.Replace(oldText, newText);
            lData[index].text = line.LineText;

            var breplace = $"lineReplace-{lineId}-{index}-{false}-{_meetId}-{line.TimeStamp}-{line.LineText}";
            SetReplaceLine(lineId, line.TimeStamp, line.LineText);
            SendToSocket(breplace, _lineId.ToString(), false, false);

            SendDbCalls(new { type = "replace", meetId = _meetId, lineId = lineId, timestamp = line.TimeStamp, text = line.LineText });
        }

        /// <summary>
        /// Clears the replace state when a replace starts (R) or when the writer goes on after it.
        /// </summary>
        private void ResetReplaceFlag(string timestamp)
        {
            _startLineReplace = _commandCode == "R";
            _replaceStartTimestamp = string.Empty;
            _replaceEndTimestamp = string.Empty;
            _replacementText = string.Empty;
            _replacedStartTimestamp = string.Empty;
            _replacedEndTimestamp = string.Empty;
            _currentLineReplacedTimestamp = string.Empty;
            _replaceTimestampRecorded = 0;
            repBufLineCount = 0;
            replaceLineTSCount = 0;
            timestampWhenReplaceRecieved = timestamp;
        }

        #endregion

        /// <summary>
        /// Starts the next CaseView line after a new-line set, as ProcessPlainTextFile does at '\n'.
        /// </summary>
        private void SetCaseViewNewLineVariables()
        {
            _previousTimestamp = DateTime.Now.ToString("HH:mm:ss");
            isNewLine = true;
            _lineId++;
            _lineData.Clear();
            startRecording = true;
            cvNewLineRecCnt = 0;
            newLineCharCount = 0;
            isCVNewLineCharIdentify = false;
            newLineRecievedCount = 0;
            newLineRecievedIndex = 0;
        }
    }
}
