/*
 * Parses one chunk of stream text character by character into transcript lines, using one of two
 * parsers picked by _transcriptionProtocol. The Bridge parser reads control bytes 2 and 3 plus
 * command letters for page, line number, timestamp, replace range, replace end and backspace. The
 * CaseView parser reads backspaces and line breaks marked by special bytes. All parser state lives
 * in instance fields, so a command, timestamp or line can span calls, which must arrive in stream
 * order. Lines go to lineBufferList or cvLineBufferList, mirrored in lData. Changes go out through
 * SendToSocket, SendDbCalls and SetLiveStreamLine or SetReplaceLine. SaveCurrentSession runs
 * whether the loop finishes, breaks or fails.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using BranoTix.Models;

namespace BranoTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        #region - PRIVATE VOID -
        /// <summary>
        /// Treats buffer as the raw bytes that match line position by position: several steps read
        /// buffer[i] for the same position as line[i], and when buffer is shorter they fall back to
        /// its last byte or skip the byte. utf8_Bytes is only a work array, and its incoming
        /// contents are never read when line is non-null.
        /// </summary>
        private void LocalDataStreaming(string line, byte[] utf8_Bytes, byte[] buffer)
        {
            // A new array of line.Length bytes replaces whatever the caller passed. The loop fills
            // it one position at a time just before testing it, so utf8_Bytes[i] is only
            // meaningful for positions already reached. When line is null the passed array is kept
            // and its length sets the loop bound.
            if (line != null)
            {
                utf8_Bytes = new byte[line.Length];
            }

            // One handler covers the whole loop. An exception outside the per-line replacement
            // handler further down ends processing of the rest of this chunk, leaves every field
            // as it was at that moment, and is only logged.
            try
            {
                // i is not a plain counter: GetSkipCharCount results are added to it to jump past
                // end-of-line markers, continue skips the per-character bookkeeping at the bottom
                // of the Bridge branch, and break abandons the chunk when a command has to be
                // stored for later.
                for (int i = 0; i < utf8_Bytes.Length; i++)
                {
                    // The cast keeps only the low eight bits of the UTF-16 character. 'A' (65)
                    // stays 65, but U+FFFD (65533, hex FFFD) becomes 253, so later tests for 253
                    // also match characters that could not be decoded. Those paths read the raw
                    // value from buffer instead.
                    utf8_Bytes[i] = (byte)line[i];
                    // Bridge and BridgeAlternate share this one parser; the only step in this
                    // method that treats them differently is the switch just below, which moves
                    // _transcriptionProtocol to BridgeAlternate.
                    if (_transcriptionProtocol == "Bridge" || _transcriptionProtocol == "BridgeAlternate")
                    {
                        // condition to check if Switch From Bridge to BridgeAlternate - Makes Stream more Stable //
                        char e = line[i];
                        // q starts as the last byte of buffer and is replaced by buffer[i] further
                        // down when buffer reaches this position. It is the value that
                        // _previousByte and _commandCodesByte receive.
                        byte q = buffer[buffer.Length - 1];
                        // _endLineFlagCounter is raised when a control 2 closes a line that had
                        // text, and the skip after it lands on the next character with
                        // _previousChar still 2. If that character is 'T', the stream moves to
                        // BridgeAlternate and _replaceCurrentLine is set. Any other character
                        // clears the counter, so only a T straight after the end marker triggers
                        // the switch.
                        if (_endLineFlagCounter == 1 && e == 'T' && _previousChar == 2)
                        {
                            _replaceCurrentLine = true;
                            if (_isNewLineWithSameTimestampDummy) _isNewLineWithSameTimestampDummy = false;
                            _endLineFlagCounter = 0;
                            _transcriptionProtocol = "BridgeAlternate";
                        }
                        else if (_endLineFlagCounter == 1 && e != 'T')
                        {
                            _endLineFlagCounter = 0;
                        }
                        if (i <= buffer.Length - 1) q = buffer[i];
                        // Local to this character. It becomes true when control 2 is followed by a
                        // command letter, and then keeps that letter out of resume-mode edits and
                        // out of normal line text.
                        bool replaceCurrentLine = false;
                        var isAlph = isAlphabet(e);
                        // isTsRecorded is set once a three-part timestamp has been read; the first
                        // control 3 after it opens recording of the line that follows the stamp.
                        if (isTsRecorded && Convert.ToInt32(utf8_Bytes[i]) == 3)
                        {
                            isTsRecorded = false;
                            _startLineRecording = true;
                        }
                        // A value from Commands arriving as the last character of the chunk, right
                        // after a character that isAlphabet rejects, cannot be completed here. It
                        // and the preceding character are saved as text in _commandCodesData and
                        // as bytes in _commandCodesByte, and the loop stops.
                        if (Commands.Contains(Convert.ToInt32(utf8_Bytes[i])) && !isAlphabet(_previousChar) &&
                            i == line.Length - 1)
                        {
                            _commandCodesData = string.Format("{0}{1}", _previousChar, e);
                            _commandCodesByte.Add(_previousByte);
                            _commandCodesByte.Add(q);
                            break;
                        }
                        // Character 12 with no command pending starts a block that gathers
                        // characters into _reporterNames until a control 3. The 12 itself is not
                        // stored. Because the else branch that normally updates _previousChar and
                        // _previousByte is skipped, they are set here.
                        if (e == 12 && _commandCode == "")
                        {
                            _defineJobFlag = true;
                            _previousChar = e;
                            _previousByte = q;
                        }
                        else
                        {
                            // Control 3 closes the block. Example: characters A, tab, B gathered
                            // since the 12 give the array A, B, and ReplaceLineInBufferList is
                            // called with those two strings, the LineId of the last buffered line
                            // and that line's position.
                            if (_defineJobFlag && e == 3)
                            {
                                // The tab check guarantees that Split returns at least two parts,
                                // so reading element 1 below stays in range.
                                if (_reporterNames.Length > 0 && _reporterNames.ToString().Contains('\t'))
                                {
                                    var reporterNamesArray = _reporterNames.ToString().Split('\t');
                                    // Both halves must be non-empty. A followed by a tab and
                                    // nothing else gives A and an empty string, so no replacement
                                    // happens, though the block is still closed and cleared below.
                                    if (reporterNamesArray[0] != "" && reporterNamesArray[1] != "")
                                    {
                                        if (lineBufferList.Count > 0)
                                        {
                                            var index = lineBufferList.Count - 1;
                                            var lineId = lineBufferList[index].LineId;
                                            ReplaceLineInBufferList(reporterNamesArray[0], reporterNamesArray[1], lineId,
                                                index);
                                            // After a successful replacement, recording of line
                                            // text resumes.
                                            _startLineRecording = true;
                                        }
                                    }
                                }
                                // Closing and clearing happen whether or not a replacement was
                                // made, so a block with fewer than two names is discarded.
                                _defineJobFlag = false;
                                _reporterNames.Clear();
                            }

                            // This runs after the closing check, so the control 3 that ends the
                            // block is never stored in _reporterNames.
                            if (_defineJobFlag) _reporterNames.Append(e);
                            // Detects a command: control 2 followed by one of the ASCII codes for
                            // R, F, N, T, P or E (82, 70, 78, 84, 80, 69), with the next character
                            // rejected by isAlphabet. This sits before the resumeRecording test,
                            // so resume mode is left in the same iteration and the command letter
                            // reaches the parser in the else branch below.
                            if (i + 1 < line.Length && !isAlphabet(line[i + 1]) && !isAlphabet(_previousChar) &&
                                Equals(_previousChar, '\x0002') &&
                                (utf8_Bytes[i].ToString() == "82" || utf8_Bytes[i].ToString() == "70" ||
                                 utf8_Bytes[i].ToString() == "78" || utf8_Bytes[i].ToString() == "84" ||
                                 utf8_Bytes[i].ToString() == "80" || utf8_Bytes[i].ToString() == "69"))
                            {
                                resumeRecording = false;
                                replaceCurrentLine = true;
                            }

                            // Resume mode is entered after a replacement ends with a known
                            // timestamp. Instead of building new lines, accepted characters edit
                            // the line that GetReplacementIndex returns for
                            // timestampWhenReplaceRecieved, and every edit is sent out at once.
                            if (resumeRecording)
                            {
                                int index = -1;
                                // Recomputed on every character. A result of -1 means no line
                                // matched, and the character-edit branch below is skipped.
                                index = GetReplacementIndex(timestampWhenReplaceRecieved, true, false);
                                // Within resume mode, control 2 stops accepting data and skips
                                // past the end-of-line marker, and control 3 starts accepting
                                // again. Characters between a 2 and the next 3 change nothing.
                                if (utf8_Bytes[i].ToString() == "2")
                                {
                                    _startLineRecording = false;
                                    isRecordData = false;
                                    i += GetSkipCharCount(i, line); //skip 4 characters to end line flag
                                }
                                else if (Convert.ToInt32(utf8_Bytes[i]) == 3)
                                    isRecordData = true;

                                if (isRecordData)
                                {
                                    // Edits apply only when the index points inside
                                    // lineBufferList, the character passes isAlphabet, and it was
                                    // not just detected as a command letter.
                                    if (index > -1 && index < lineBufferList.Count && isAlph && !replaceCurrentLine)
                                    {
                                        var lineChar = lineBufferList[index].LineText;
                                        _isLiveLineReplace = true;
                                        // A 'D' (68) with characters on both sides that isAlphabet
                                        // rejects deletes the last character of the line being
                                        // edited, so Hello becomes Hell. Any other accepted
                                        // character is appended in the else branch.
                                        if (utf8_Bytes[i].ToString() == "68" && !isAlphabet(_previousChar) &&
                                            !isAlphabet(line[i + 1]))
                                        {
                                            if (lineChar.Length > 0)
                                            {
                                                lineChar = lineChar.Substring(0, lineChar.Length - 1);
                                            }

                                            lineBufferList[index].LineText = lineChar;
                                            // When a delete empties the line, the line is removed
                                            // completely. The RenderedTimestamps entry is looked
                                            // up before RemoveAt because the lookup reads the
                                            // stamp and LineId from lineBufferList[index]. lData
                                            // is removed at the same index so it stays parallel
                                            // with lineBufferList.
                                            if (lineChar.Length == 0)
                                            {
                                                RemoveBridgeLine(lineBufferList[index]);
                                                if (lineBufferList.Count > 0 && index < lineBufferList.Count)
                                                {
                                                    var timestampIndex = timestamps.IndexOf(timestamps.Where(x => x.Timestamp == lineBufferList[index].TimeStamp && x.IndexNo == lineBufferList[index].LineId).FirstOrDefault());
                                                    if (timestampIndex != -1) timestamps.RemoveAt(timestampIndex);
                                                    int remLineId = lineBufferList[index].LineId;
                                                    SendDbCalls(new
                                                    {
                                                        operation = "delete", meetId = _meetId,
                                                        lineId = remLineId,
                                                    });
                                                    lineBufferList.RemoveAt(index);
                                                    lData.RemoveAt(index);
                                                }
                                                // continue skips both the replace send below and the
                                                // bookkeeping at the end of this branch, so the
                                                // previous character and byte are recorded here.
                                                _previousChar = line[i];
                                                if (!(i > buffer.Length-1)) _previousByte = buffer[i];
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // _skipFlagAfterReplaceEnd, set when a replacement
                                            // ends, makes resume mode ignore characters until an
                                            // accepted character directly follows a control 3.
                                            if (_skipFlagAfterReplaceEnd && isAlph && _previousChar == '\x0003')
                                                _skipFlagAfterReplaceEnd = false;
                                            if (!_skipFlagAfterReplaceEnd)
                                            {
                                                // Once a real character has been appended,
                                                // isAllowSymbol lets 253 characters through as well;
                                                // it is cleared again when a replacement ends.
                                                lineChar += line[i].ToString();
                                                isAllowSymbol = true;
                                            }
                                            lineBufferList[index].LineText = lineChar;
                                        }

                                        // Every edit is published three ways: SetReplaceLine
                                        // locally, a lineReplace message on the socket, and a
                                        // replace call through SendDbCalls. lData gets the same
                                        // stamp and text at the same index.
                                        var lineId = lineBufferList[index].LineId;
                                        int indexInList = index;
                                        lData[index].timestamp = timestampWhenReplaceRecieved;
                                        lData[index].text = lineChar;
                                        // Fields are joined with hyphens. Line id 42 at index 7,
                                        // _meetId m1, stamp 10:05:09 and text Hello give
                                        // lineReplace-42-7-True-m1-10:05:09-Hello. The flag is
                                        // True because _isLiveLineReplace was set when the edit
                                        // began. The second SendToSocket argument is the running
                                        // _lineId counter, not the edited line's id.
                                        string replaceData = "lineReplace-" + lineId + "-" + indexInList + "-" +
                                                             _isLiveLineReplace + "-" + _meetId +"-" +
                                                             timestampWhenReplaceRecieved + "-" + lineChar;
                                        SetReplaceLine(lineId, timestampWhenReplaceRecieved, lineChar);
                                        // Thread.Sleep blocks the thread running this parser for
                                        // 20 ms between the local update and the socket send; the
                                        // same pause appears in every replace send.
                                        Thread.Sleep(20);
                                        SendToSocket(replaceData, _lineId.ToString());
                                        SendDbCalls(new
                                        {
                                            operation = "replace", meetId = _meetId, lineId = lineId,
                                            timestamp = timestampWhenReplaceRecieved, tokenList = lineChar
                                        });
                                        // Reset so later socket messages report False unless a new
                                        // edit sets it again.
                                        _isLiveLineReplace = false;
                                    }
                                    else if (utf8_Bytes[i] == 253 && isAllowSymbol)
                                    {
                                        var lineChar = lineBufferList[index].LineText;
                                        if (i <= buffer.Length - 1) lineChar += Convert.ToChar(buffer[i]).ToString();
                                        lineBufferList[index].LineText = lineChar;
                                        var lineId = lineBufferList[index].LineId;
                                        int indexInList = index;
                                        lData[index].timestamp = timestampWhenReplaceRecieved;
                                        lData[index].text = lineChar;
                                        lData[index].timestamp = timestampWhenReplaceRecieved;
                                        lData[index].text = lineChar;

                                        string replaceData = "lineReplace-" + lineId + "-" + indexInList + "-" +
                                                             _isLiveLineReplace + "-" + _meetId + "-" +
                                                             timestampWhenReplaceRecieved + "-" + lineChar;

                                        SetReplaceLine(lineId, timestampWhenReplaceRecieved, lineChar);
                                        Thread.Sleep(20);
                                        SendToSocket(replaceData, _lineId.ToString());
                                        SendDbCalls(new
                                        {
                                            operation = "replace",
                                            meetId = _meetId,
                                            lineId = lineId,
                                            timestamp = timestampWhenReplaceRecieved,
                                            tokenList = lineChar
                                        });
                                        _isLiveLineReplace = false;
                                    }
                                }

                                // Resume mode still tracks the previous character and byte, which
                                // the control-2 command check needs on the next character.
                                _previousChar = line[i];
                                if (!(i > buffer.Length - 1)) _previousByte = buffer[i];

                            }
                            else
                            {
                                // Normal mode. While _startLineRecording is set, characters build
                                // the current line in _lineData, and each growth is pushed live
                                // until a later timestamp commits the line.
                                if (_startLineRecording)
                                {
                                    if (isAlph)
                                    {
                                        // Text is appended only while no T or R command is
                                        // collecting bytes. A character flagged as a command
                                        // letter is appended only if the previous character passes
                                        // isAlphabet.
                                        if (replaceCurrentLine && isAlphabet(_previousChar))
                                            _lineData.Append(line[i].ToString());
                                        if (!replaceCurrentLine && (_commandCode != "T" && _commandCode != "R"))
                                            _lineData.Append(line[i].ToString());
                                        // isNewLine marks the first character of a line, so the
                                        // socket send below can report that a new line has begun;
                                        // it is cleared right after that send.
                                        if (_lineData.ToString().Length == 1 && !isNewLine) isNewLine = true;
                                        // Live updates need a completed previous stamp, a current
                                        // stamp, no open replacement and non-blank text. The
                                        // message is the stamp, the same-stamp flag, _meetId and
                                        // the text joined by hyphens, for example
                                        // 10:05:09-False-m1-Hel.
                                        if (_previousTimestamp != "" && !_startLineReplace && _currentTimestamp != "" &&
                                            _lineData.ToString().Trim().Length > 0)
                                        {
                                            // isLineContainsChar records that this line has been
                                            // sent live. The D command later sends backspace
                                            // updates only while it is set, and a new timestamp
                                            // clears it.
                                            if (!isLineContainsChar)
                                            {
                                                isLineContainsChar = true;
                                            }
                                            var socketData = _previousTimestamp + "-" + _isNewLineWithSameTimestamp +
                                                             "-" + _meetId + "-" + _lineData;
                                            SetLiveStreamLine(_previousTimestamp, _lineData.ToString());
                                            SendToSocket(socketData, _lineId.ToString(), isNewLine);
                                            // Both flags are one-shot: they affect only the first
                                            // message of a line.
                                            if (isNewLine) isNewLine = false;
                                            if (_isNewLineWithSameTimestamp) _isNewLineWithSameTimestamp = false;
                                            // A pending replaced stamp is cleared through
                                            // ResetReplaceFlag once normal text flows again.
                                            if (_currentLineReplacedTimestamp != "")
                                            {
                                                ResetReplaceFlag("");
                                            }
                                        }

                                        // If the line so far contains _bridgeFilterString
                                        // anywhere, the whole line is discarded and recording
                                        // stops until something turns it back on, such as the
                                        // first control 3 after a completed timestamp.
                                        if (_lineData.ToString().Contains(_bridgeFilterString))
                                        {
                                            _lineData.Clear();
                                            _startLineRecording = false;
                                        }
                                    }

                                    // Reached for U+FFFD (see the byte cast above) or any
                                    // character whose low byte is 253. The raw byte from buffer is
                                    // appended instead: 146 is stored as U+2019 (8217), and any
                                    // other byte as the character with the same code.
                                    // SetLiveStreamLine always gets the new text, but the socket
                                    // send needs the same stamp and replacement conditions as the
                                    // live update above.
                                    if (utf8_Bytes[i] == 253)
                                    {
                                        if (i <= buffer.Length - 1 && buffer[i] == 146)
                                            _lineData.Append(Convert.ToChar(8217).ToString());
                                        else if (i <= buffer.Length - 1) _lineData.Append(Convert.ToChar(buffer[i]).ToString());

                                        var socketData = _previousTimestamp + "-" + _isNewLineWithSameTimestamp +
                                                         "-" + _meetId + "-" + _lineData;

                                        SetLiveStreamLine(_previousTimestamp, _lineData.ToString());
                                        if (_previousTimestamp != "" && !_startLineReplace && _currentTimestamp != "" &&
                                            _lineData.ToString().Trim().Length > 0)
                                        {
                                            if (_isNewLineWithSameTimestamp) _isNewLineWithSameTimestamp = false;
                                            SendToSocket(socketData);
                                        }
                                        _previousChar = line[i];
                                        if (!(i > buffer.Length - 1)) _previousByte = buffer[i];
                                    }

                                    // Control 2 ends the line being recorded. Recording stops, the
                                    // BridgeAlternate counter is raised if the line had text, and
                                    // i jumps past the end-of-line marker. The line itself is
                                    // committed later, when the next timestamp completes.
                                    if (utf8_Bytes[i].ToString() == "2")
                                    {
                                        _startLineRecording = false;
                                        if (_lineData.Length > 0) _endLineFlagCounter++;
                                        i += GetSkipCharCount(i, line); //skip 4 characters to end line flag
                                    }
                                }

                                // While a replacement is open, accepted characters are also
                                // gathered in _replacementText.
                                if (_startLineReplace)
                                {
                                    if (isAlphabet(line[i]))
                                    {
                                        _replacementText += line[i].ToString();
                                    }
                                }

                                // h tells whether a next character exists in this chunk. The P, N,
                                // T, R and E checks below read line[i + 1] only when h is true.
                                var h = i + 1 < line.Length;
                                // P (80) between characters that isAlphabet rejects announces a
                                // page number, and the next character's byte is stored as is, so
                                // byte 12 sets _pageNo to 12. continue skips the bookkeeping at
                                // the bottom, which is why _previousChar and _previousByte are set
                                // here.
                                if (utf8_Bytes[i].ToString() == "80" && h && !isAlphabet(line[i + 1]) &&
                                    !isAlphabet(_previousChar))
                                {
                                    _commandCode = "P";
                                    _previousChar = e;
                                    _previousByte = q;
                                    continue;
                                }

                                if (_commandCode == "P")
                                {
                                    _pageNo = utf8_Bytes[i];
                                    _commandCode = "";
                                }

                                // N (78) likewise announces a line number in the next byte. The
                                // old value moves to _previousLineNo, which the Bridge commits use
                                // for the line being stored.
                                if (utf8_Bytes[i].ToString() == "78" && h && !isAlphabet(line[i + 1]) &&
                                    !isAlphabet(_previousChar))
                                {
                                    _commandCode = "N";
                                    _previousChar = e;
                                    _previousByte = q;
                                    continue;
                                }

                                if (_commandCode == "N")
                                {
                                    _previousLineNo = _lineNo;
                                    _lineNo = utf8_Bytes[i];
                                    _commandCode = "";
                                }

                                // Because && binds tighter than ||, this matches either a T
                                // followed by a rejected character or a space, or a T that ends
                                // the chunk after a rejected character. In the first form the
                                // previous character is tested just below instead.
                                if (utf8_Bytes[i].ToString() == "84" && h &&
                                    (!isAlphabet(line[i + 1]) || line[i + 1] == ' ') ||
                                    (!h && utf8_Bytes[i].ToString() == "84" && !isAlphabet(_previousChar)))
                                {
                                    // A T after an accepted character is dropped: the loop moves
                                    // on without appending it and without updating _previousChar.
                                    if (isAlphabet(_previousChar)) continue;
                                    // A new timestamp ends resume mode while a replaced stamp is
                                    // pending.
                                    if (timestampWhenReplaceRecieved != "")
                                    {
                                        resumeRecording = false;
                                    }
                                    // When T is the chunk's last character, the hour is not read
                                    // from a byte but taken as the hour of _currentTimestamp plus
                                    // one. Example: 09:59:58 turns an empty _timestamp into 10,
                                    // counts one part and stores 10 in _incrementedHour. An hour
                                    // of 23 gives 24, since nothing wraps. The next bytes supply
                                    // minute and second.
                                    if (!h)
                                    {
                                        if (_currentTimestamp != null)
                                        {
                                            string[] timestampSplitInitial =
                                                _currentTimestamp.Split(new[] { ':' },
                                                    StringSplitOptions.RemoveEmptyEntries);
                                            // This test comes before the one that sets
                                            // _useIncrementedHour, so the first time only the +1
                                            // path runs. From then on, each such T appends the
                                            // stored _incrementedHour instead.
                                            if (_useIncrementedHour)
                                            {
                                                _timestamp = _timestamp + _incrementedHour;
                                                _timestampRecorded++;
                                            }

                                            if (timestampSplitInitial.Length > 0 && !_useIncrementedHour)
                                            {
                                                _timestampRecorded++;
                                                _timestamp =_timestamp+  (short.Parse(timestampSplitInitial[0]) + 1).ToString();
                                                _useIncrementedHour = true;
                                                _incrementedHour = _timestamp;
                                            }
                                        }
                                    }

                                    // The T itself is consumed. From the next character on, the T
                                    // block below turns each byte into one part of the stamp.
                                    _commandCode = "T";
                                    continue;
                                }

                                // R (82) right after control 2 opens a replacement. From here
                                // until E, committed lines go to replaceBufferList instead of
                                // lineBufferList, and live sends stop.
                                if (utf8_Bytes[i].ToString() == "82" && Equals(_previousChar, '\x0002') && h &&
                                    !isAlphabet(line[i + 1]) && !isAlphabet(_previousChar))
                                {
                                    // The current stamp marks where live editing resumes once the
                                    // replacement ends. It stays unchanged if either stamp is
                                    // still empty.
                                    if (_previousTimestamp != "" && _currentTimestamp != "")
                                    {
                                        timestampWhenReplaceRecieved = _currentTimestamp;
                                    }

                                    isReplacementDataCollecting = true;
                                    _commandCode = "R";
                                    _startLineReplace = true;
                                    // SendUpdatedObject receives an updateLines object with
                                    // IsBridgeStreaming, the QuavaRioUILine collection and
                                    // LocalSessionId before the replacement begins.
                                    var obj = new
                                    {
                                        operation = "updateLines",
                                        isBridge = IsBridgeStreaming,
                                        lines = QuavaRioUILine,
                                        localSessionId = LocalSessionId.ToString(),
                                    };
                                    SendUpdatedObject(obj);
                                    Console.WriteLine("Replace Command received");
                                    ResetReplaceFlag(timestampWhenReplaceRecieved);
                                    // Replacement lines left from an earlier replacement are
                                    // dropped.
                                    if (replaceBufferList.Count > 0)
                                    {
                                        replaceBufferList.Clear();
                                    }
                                    // A line still being typed is committed before the replacement
                                    // starts. Wherever a Bridge line is committed, text containing
                                    // _bridgeFilterString, or a single character equal to
                                    // FilterCharacters[1], goes to RemoveBridgeLine. Anything else
                                    // takes the current _lineId (which then increments), is added
                                    // to lineBufferList and through AddToList, is pushed through
                                    // SendDbCalls, and gets a RenderedTimestamps entry linking its
                                    // stamp to its LineId.
                                    if (_previousTimestamp != "" && _lineData.ToString().Trim().Length != 0)
                                    {
                                        var lineBufferObj = new LineBuffer();
                                        lineBufferObj.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo,
                                            _previousLineNo);
                                        if (!lineBufferObj.LineText.Contains(_bridgeFilterString))
                                        {
                                            if (lineBufferObj.LineText.Contains(FilterCharacters[1]) && lineBufferObj.LineText.Length == 1)
                                                RemoveBridgeLine(lineBufferObj);
                                            else
                                            {
                                                lineBufferObj.LineId = _lineId++;
                                                lineBufferList.Add(lineBufferObj);
                                                AddToList(lineBufferObj, -1);
                                                SendDbCalls(new
                                                {
                                                    operation = "push",
                                                    meetId = _meetId,
                                                    tokenList = lineBufferObj.LineText,
                                                    timestamp = lineBufferObj.TimeStamp,
                                                    lineId = lineBufferObj.LineId
                                                });
                                                timestamps.Add(new RenderedTimestamps()
                                                {
                                                    Timestamp = lineBufferObj.TimeStamp,
                                                    IndexNo = lineBufferObj.LineId
                                                });
                                            }
                                        }
                                        else RemoveBridgeLine(lineBufferObj);
                                        // Clearing the text and stamp keeps the same line from
                                        // being committed again when the next timestamp completes.
                                        _previousTimestamp = "";
                                        _lineData.Clear();
                                    }

                                    // The thread pauses two seconds before the rest of the chunk
                                    // is stored.
                                    Thread.Sleep(2000);
                                    // Everything after the R is stored as text, and buffer from
                                    // the same position on is stored as bytes, assuming byte and
                                    // character positions line up. The loop then stops, so the
                                    // stamp bytes that follow R are not parsed in this call.
                                    _commandCodesData = line.Substring(i + 1);
                                    for (var c = i + 1; c < buffer.Length; c++)
                                        _commandCodesByte.Add(buffer[c]);
                                    break;
                                }

                                // E (69) between characters that isAlphabet rejects ends the
                                // replacement and applies replaceBufferList to lineBufferList.
                                if (utf8_Bytes[i].ToString() == "69" && h && !isAlphabet(line[i + 1]) &&
                                    !isAlphabet(_previousChar))
                                {
                                    _commandCode = "E";
                                    // _skipFlagAfterReplaceEnd makes resume mode ignore text until
                                    // a control 3, and isAllowSymbol and both collection flags are
                                    // closed.
                                    _skipFlagAfterReplaceEnd = true;
                                    _startLineReplace = false;
                                    isAllowSymbol = false;
                                    isReplacementDataCollecting = false;
                                    // The line being typed when E arrives becomes the last
                                    // replacement line if it has a stamp, is not blank and lacks
                                    // _bridgeFilterString. RemoveUnWantedReplaceLines then runs
                                    // over the whole set before it is applied.
                                    if (_previousTimestamp != "" && _lineData.Length != 0)
                                    {
                                        var lineBufferObj = new LineBuffer();
                                        lineBufferObj.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo,
                                            _lineNo);
                                        if (_lineData.ToString().Trim().Length > 0 && !_lineData.ToString().Contains(_bridgeFilterString)) replaceBufferList.Add(lineBufferObj);
                                        _previousTimestamp = "";
                                        RemoveUnWantedReplaceLines();
                                        _lineData.Clear();
                                        _bridgeFirstLineFlag = true;
                                    }

                                    // Applying needs a start position. GetReplacementIndex is
                                    // asked for both ends, where -1 means not found, and the
                                    // fallbacks below try other ways to place the first line.
                                    if (replaceBufferList != null && replaceBufferList.Count > 0)
                                    {
                                        _currentLineReplacedTimestamp = _replaceStartTimestamp;
                                        int startIndex = -1;
                                        startIndex = GetReplacementIndex(_replaceStartTimestamp,
                                            true,
                                            true);
                                        int endIndex = -1;
                                        endIndex = GetReplacementIndex(_replaceEndTimestamp, false, false);
                                        bool isReplaceCompleted = false;
                                        // First fallback: the last RenderedTimestamps entry with
                                        // the start stamp gives a LineId, and that line's position
                                        // in lineBufferList becomes the start, or -1 if no line
                                        // has that id. Without such an entry,
                                        // FindIndexToReplaceOrInsert decides.
                                        if (startIndex == -1)
                                        {
                                            var sInd = timestamps.Where(x => x.Timestamp == _replaceStartTimestamp).LastOrDefault();
                                            if (sInd != null)
                                            {
                                                startIndex = lineBufferList.IndexOf(lineBufferList.Where(x => x.LineId == sInd.IndexNo).FirstOrDefault());
                                            } else
                                            {
                                                startIndex = FindIndexToReplaceOrInsert();
                                            }
                                        }

                                        // CheckSameTimestampInFirstReplacementLine may move a
                                        // found start before any line is touched.
                                        if (startIndex != -1) startIndex = CheckSameTimestampInFirstReplacementLine(startIndex);
                                        // When fewer replacement lines arrive than the old range
                                        // holds, the surplus is scheduled for deletion after
                                        // applying. Example: start 4, end 9 and three replacement
                                        // lines give 9 - 4 = 5 old lines, so deleteLineCount is 2
                                        // and replaceEndIndex is 9.
                                        if (startIndex != -1 && endIndex != -1)
                                        {
                                            if (_replaceStartTimestamp != string.Empty &&
                                                _replaceEndTimestamp != string.Empty)
                                            {
                                                var lines = endIndex - startIndex;
                                                if (replaceBufferList.Count < lines)
                                                {
                                                    replaceEndIndex = endIndex;
                                                    deleteInBetweenLine = true;
                                                    deleteLineCount = (lines - replaceBufferList.Count);
                                                }
                                            }
                                        }

                                        // With replace_But_Add set and no start found,
                                        // ReplaceAddNewLine handles the batch instead of the steps
                                        // below; the flag is cleared on both paths.
                                        if (replace_But_Add && startIndex == -1)
                                        {
                                            ReplaceAddNewLine();
                                            replace_But_Add = false;
                                            isReplaceCompleted = true;
                                        }
                                        else
                                        {
                                            replace_But_Add = false;
                                            // Second fallback: the first replacement line whose
                                            // stamp occurs in lineBufferList sets the start,
                                            // shifted back by its own position in the batch. y >
                                            // startIndex holds for any match because startIndex is
                                            // -1 here. Example: the second line (x 1) matching
                                            // position 6 gives a start of 5, and that stamp
                                            // becomes _replaceStartTimestamp.
                                            if (startIndex == -1 && _replaceStartTimestamp != "")
                                            {
                                                if (replaceBufferList != null && replaceBufferList.Count > 0)
                                                {
                                                    for (int x = 0; x < replaceBufferList.Count; x++)
                                                    {
                                                        string findTimestamp = replaceBufferList[x].TimeStamp;
                                                        var y = lineBufferList.IndexOf(lineBufferList.Where(p =>
                                                            p.TimeStamp == findTimestamp).FirstOrDefault());
                                                        if (y > startIndex)
                                                        {
                                                            startIndex = GetReplacementIndex(findTimestamp,
                                                                true,
                                                                true);
                                                            startIndex = y - x;
                                                            _replaceStartTimestamp = findTimestamp;
                                                            break;
                                                        }
                                                    }
                                                }

                                                // Last resort: GetIndexByUsingTicks with the start
                                                // stamp.
                                                if (startIndex == -1)
                                                {
                                                    startIndex = GetIndexByUsingTicks(_replaceStartTimestamp);
                                                }

                                                // With a start found this way, the surplus-deletion
                                                // count is worked out again as above and logged.
                                                if (startIndex != -1 && endIndex != -1)
                                                {
                                                    if (_replaceStartTimestamp != string.Empty &&
                                                        _replaceEndTimestamp != string.Empty)
                                                    {
                                                        var lines = endIndex - startIndex;
                                                        if (replaceBufferList.Count < lines)
                                                        {
                                                            replaceEndIndex = endIndex;
                                                            deleteInBetweenLine = true;
                                                            deleteLineCount = (lines - replaceBufferList.Count);
                                                            log.Info("DeleteLineCount (1271) : " + deleteLineCount);
                                                        }
                                                    }
                                                }
                                            }

                                            // If the end stamp was not found, replacement lines
                                            // are tried from the last one back. The first whose
                                            // stamp sits at a position beyond both endIndex and
                                            // the start sets endIndex to that position plus its
                                            // index in the batch, so x 2 found at 6 gives 8.
                                            if (endIndex == -1 && _replaceEndTimestamp != "")
                                            {
                                                if (replaceBufferList != null && replaceBufferList.Count > 0)
                                                {
                                                    for (int x = replaceBufferList.Count - 1; x >= 0; x--)
                                                    {
                                                        string findTimestamp = replaceBufferList[x].TimeStamp;
                                                        var y = lineBufferList.IndexOf(lineBufferList.Where(p =>
                                                            p.TimeStamp == findTimestamp).FirstOrDefault());
                                                        if (y > endIndex && y > startIndex)
                                                        {
                                                            endIndex = GetReplacementIndex(findTimestamp,
                                                                false,
                                                                false);
                                                            endIndex = y + x;
                                                            _replaceEndTimestamp = findTimestamp;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            // Each replacement line takes one of three paths. A
                                            // start inside lineBufferList overwrites the line
                                            // there and moves on, a start past the end appends a
                                            // new line, and a negative start appends every line as
                                            // new.
                                            for (int x = 0; x < replaceBufferList.Count; x++)
                                            {
                                                if (startIndex >= 0)
                                                {
                                                    // On the first line only, a stamp that differs from
                                                    // the line being overwritten is kept in
                                                    // _replacedStartTimestamp, and a last replacement
                                                    // stamp that differs from the line at endIndex is
                                                    // kept in _replacedEndTimestamp.
                                                    if (x == 0)
                                                    {
                                                        if (lineBufferList[startIndex].TimeStamp !=
                                                            replaceBufferList[x].TimeStamp)
                                                        {
                                                            _replacedStartTimestamp = replaceBufferList[x].TimeStamp;
                                                        }

                                                        if (endIndex > -1 && endIndex < lineBufferList.Count &&
                                                            lineBufferList[endIndex].TimeStamp !=
                                                            replaceBufferList[replaceBufferList.Count - 1].TimeStamp)
                                                        {
                                                            _replacedEndTimestamp =
                                                                replaceBufferList[replaceBufferList.Count - 1]
                                                                    .TimeStamp;
                                                        }
                                                    }

                                                    // The first queued string in yetToSend that contains
                                                    // the target line's stamp anywhere is rewritten to
                                                    // the replacement's stamp, _meetId and text; only
                                                    // that first match changes.
                                                    if (yetToSend.Count > 0)
                                                    {
                                                        var ind = yetToSend.FindIndex(str =>
                                                            str.Contains(lineBufferList[startIndex].TimeStamp));
                                                        if (ind > -1)
                                                        {
                                                            yetToSend[ind] =
                                                                replaceBufferList[x].TimeStamp + "-" + _meetId + "-" +
                                                                replaceBufferList[x].LineText;
                                                        }
                                                    }

                                                    if (startIndex < lineBufferList.Count)
                                                    {
                                                        try
                                                        {
                                                            // isLineInsertInBetween is a field:
                                                            // CheckLineInsertInBetween sets it for this pair,
                                                            // and InsertInBetweenLine may clear it.
                                                            if (startIndex != -1)
                                                                isLineInsertInBetween =
                                                                    CheckLineInsertInBetween(startIndex, x);
                                                            if (isLineInsertInBetween)
                                                            {
                                                                bool isSameTextReplace = lineBufferList[startIndex].LineText.Equals(replaceBufferList[x].LineText);
                                                                // Only differing text is inserted. If
                                                                // InsertInBetweenLine leaves the flag false, the
                                                                // position advances and this replacement line is
                                                                // finished without overwriting anything. Otherwise,
                                                                // or when the texts match, the flag is reset and the
                                                                // line is overwritten as usual.
                                                                if (!isSameTextReplace) {
                                                                    InsertInBetweenLine(startIndex, x);
                                                                    if (!isLineInsertInBetween)
                                                                    {
                                                                        startIndex += 1;
                                                                        continue;
                                                                    }
                                                                }
                                                                isLineInsertInBetween = false;
                                                            }

                                                            // For the last line of a replacement with no end
                                                            // stamp and no scheduled deletions, a
                                                            // repBufLineCount above the batch size is reset and
                                                            // replaceEndIndex is set to the list length.
                                                            if (x == replaceBufferList.Count - 1 &&
                                                                _replaceEndTimestamp == "" && !deleteInBetweenLine)
                                                            {
                                                                if (lineBufferList.Count - 1 > startIndex)
                                                                {
                                                                    if (repBufLineCount > replaceBufferList.Count)
                                                                    {
                                                                        repBufLineCount = 0;
                                                                        replaceEndIndex = lineBufferList.Count;
                                                                        log.Info("DeleteLineCount (1386) : " + deleteLineCount);
                                                                    }
                                                                }
                                                            }

                                                            // A replacement stamp is pulled back to minute 00
                                                            // when the line it overwrites sits at minute 00 and
                                                            // the replacement's minute is above 10. For example,
                                                            // 11:00:12 overwritten by 11:47:05 gives 11:00:05.
                                                            var charsToSplit = new char[] { ':' };
                                                            var currentTimestamp = lineBufferList[startIndex].TimeStamp.Split(charsToSplit, StringSplitOptions.RemoveEmptyEntries);
                                                            var replacedTimestamp = replaceBufferList[x].TimeStamp.Split(charsToSplit, StringSplitOptions.RemoveEmptyEntries);
                                                            if (short.Parse(currentTimestamp[1]) == 0 && short.Parse(replacedTimestamp[1]) > 10)
                                                            {
                                                                replaceBufferList[x].TimeStamp = replacedTimestamp[0] + ":00:" + replacedTimestamp[2];
                                                            }
                                                            #region - Insert in between line issue solve -
                                                            // Handles a single replacement that targets the last
                                                            // line with the same page, line number and stamp,
                                                            // where GetIsDifferentData reports a difference. A
                                                            // copy of the old line is kept before it is
                                                            // overwritten, so its text can be added back
                                                            // afterwards as a separate line.
                                                            LineBuffer lineBufferNew = null;
                                                            if (startIndex == lineBufferList.Count - 1 && replaceBufferList.Count == 1)
                                                            {
                                                                bool pageIsSame = (lineBufferList[startIndex].PageNumber == replaceBufferList[0].PageNumber ? true : false);
                                                                bool lineIsSame = (lineBufferList[startIndex].LineNumber == replaceBufferList[0].LineNumber ? true : false);
                                                                if (pageIsSame && lineIsSame)
                                                                {
                                                                    bool timestampIsSame = lineBufferList[startIndex].TimeStamp == replaceBufferList[0].TimeStamp;
                                                                    bool datIsDifferent = GetIsDifferentData(startIndex, 0);
                                                                    if (timestampIsSame && datIsDifferent)
                                                                        lineBufferNew = new LineBuffer
                                                                        {
                                                                            TimeStamp = lineBufferList[startIndex].TimeStamp,
                                                                            LineText = lineBufferList[startIndex].LineText,
                                                                            LineId = lineBufferList[startIndex].LineId,
                                                                            IsReplaced = lineBufferList[startIndex].IsReplaced,
                                                                            Index = lineBufferList[startIndex].Index,
                                                                            LineNumber = lineBufferList[startIndex].LineNumber,
                                                                            PageNumber = lineBufferList[startIndex].PageNumber
                                                                        };
                                                                }
                                                            }
                                                            #endregion
                                                            // A changed stamp gets a new RenderedTimestamps
                                                            // entry pointing at the same LineId; the entry for
                                                            // the old stamp stays.
                                                            if (lineBufferList[startIndex].TimeStamp != replaceBufferList[x].TimeStamp)
                                                            {
                                                                timestamps.Add(new RenderedTimestamps()
                                                                {
                                                                    Timestamp = replaceBufferList[x].TimeStamp,
                                                                    IndexNo = lineBufferList[startIndex].LineId
                                                                });
                                                            }
                                                            // The line keeps its LineId and position; only the
                                                            // stamp and text change. If it is the last line,
                                                            // resume mode will edit it under its new stamp, and
                                                            // the message marks the replace as live.
                                                            lineBufferList[startIndex].TimeStamp =
                                                                replaceBufferList[x].TimeStamp;
                                                            lineBufferList[startIndex].LineText =
                                                                replaceBufferList[x].LineText;
                                                            if (startIndex == lineBufferList.Count - 1)
                                                                timestampWhenReplaceRecieved =
                                                                    replaceBufferList[x]
                                                                        .TimeStamp;
                                                            if (startIndex == lineBufferList.Count - 1)
                                                                _isLiveLineReplace = true;
                                                            var lineId = lineBufferList[startIndex].LineId;
                                                            int indexInList = startIndex;
                                                            lData[startIndex].timestamp =
                                                                lineBufferList[startIndex].TimeStamp;
                                                            lData[startIndex].text = lineBufferList[startIndex]
                                                                .LineText;
                                                            string replaceData = "lineReplace-" + lineId + "-" +
                                                                                 indexInList + "-" +
                                                                                 _isLiveLineReplace + "-" + _meetId + "-" +
                                                                                 lineBufferList[startIndex].TimeStamp +
                                                                                 "-" + lineBufferList[startIndex].LineText;
                                                            SetReplaceLine(lineId,
                                                                lineBufferList[startIndex].TimeStamp,
                                                                lineBufferList[startIndex].LineText);
                                                            if (_isLiveLineReplace) _isLiveLineReplace = false;
                                                            Thread.Sleep(20);
                                                            SendToSocket(replaceData, _lineId.ToString());
                                                            SendDbCalls(new
                                                            {
                                                                operation = "replace",
                                                                meetId = _meetId,
                                                                lineId = lineId,
                                                                timestamp = lineBufferList[startIndex].TimeStamp,
                                                                tokenList = lineBufferList[startIndex].LineText
                                                            });
                                                            // The saved old text is appended as a new line after
                                                            // the overwritten one. IsReplaced and Index are
                                                            // reset on both, and the same-stamp flag is raised
                                                            // only for its socket message. It gets a fresh
                                                            // LineId, the usual push and RenderedTimestamps
                                                            // entry, and resume mode moves to its stamp.
                                                            if(lineBufferNew != null)
                                                            {
                                                                lineBufferList[startIndex].IsReplaced = false;
                                                                lineBufferList[startIndex].Index = -1;
                                                                lineBufferNew.IsReplaced = false;
                                                                lineBufferNew.Index = -1;
                                                                _isNewLineWithSameTimestamp = true;
                                                                var socketData = lineBufferNew.TimeStamp + "-" + _isNewLineWithSameTimestamp +
                                                                             "-" + _meetId + "-" + lineBufferNew.LineText;
                                                                Thread.Sleep(1000);
                                                                SendToSocket(socketData);
                                                                _isNewLineWithSameTimestamp = false;
                                                                lineBufferNew.LineId = _lineId++;
                                                                lineBufferList.Add(lineBufferNew);
                                                                AddToList(lineBufferNew, -1);
                                                                SendDbCalls(new
                                                                {
                                                                    operation = "push",
                                                                    meetId = _meetId,
                                                                    tokenList = lineBufferNew.LineText,
                                                                    timestamp = lineBufferNew.TimeStamp,
                                                                    lineId = lineBufferNew.LineId
                                                                });
                                                                timestamps.Add(new RenderedTimestamps()
                                                                {
                                                                    Timestamp = lineBufferNew.TimeStamp,
                                                                    IndexNo = lineBufferNew.LineId
                                                                });
                                                                timestampWhenReplaceRecieved = lineBufferNew.TimeStamp;
                                                            }
                                                            // Each overwrite moves the start to the next
                                                            // position, so consecutive replacement lines
                                                            // overwrite consecutive lines.
                                                            startIndex += 1;
                                                            isReplaceCompleted = true;
                                                        }
                                                        catch (Exception)
                                                        {
                                                            log.Info("Error Occurred (1513) startIndex" + startIndex +
                                                                     "  lineBufferList.Count " + lineBufferList.Count);
                                                            startIndex += 1;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        _isNewLineWithSameTimestamp = true;

                                                        var socketData = replaceBufferList[x].TimeStamp + "-" +
                                                                         _isNewLineWithSameTimestamp + "-" + _meetId +
                                                                         "-" + replaceBufferList[x].LineText;

                                                        SetLiveStreamLine(replaceBufferList[x].TimeStamp,
                                                            replaceBufferList[x].LineText);
                                                        // Five seconds per appended line: a batch of three
                                                        // appended lines holds the parser for about fifteen
                                                        // seconds.
                                                        Thread.Sleep(5000);
                                                        SendToSocket(socketData, replaceButAddForLocal: true);
                                                        startIndex += 1;
                                                        isReplaceCompleted = true;
                                                        if (_isNewLineWithSameTimestamp)
                                                            _isNewLineWithSameTimestamp = false;
                                                        var lineBufferObj = new LineBuffer();
                                                        lineBufferObj.SetLineBuffer(replaceBufferList[x].TimeStamp,
                                                            replaceBufferList[x].LineText, replaceBufferList[x].PageNumber,
                                                            replaceBufferList[x].LineNumber);
                                                        if (lineBufferObj.LineText.Contains(FilterCharacters[1]) && lineBufferObj.LineText.Length == 1)
                                                            RemoveBridgeLine(lineBufferObj);
                                                        else
                                                        {
                                                            lineBufferObj.LineId = _lineId++;
                                                            lineBufferList.Add(lineBufferObj);
                                                            AddToList(lineBufferObj, -1);
                                                            SendDbCalls(new
                                                            {
                                                                operation = "push",
                                                                meetId = _meetId,
                                                                tokenList = lineBufferObj.LineText,
                                                                timestamp = lineBufferObj.TimeStamp,
                                                                lineId = lineBufferObj.LineId
                                                            });
                                                            timestamps.Add(new RenderedTimestamps()
                                                            {
                                                                Timestamp = lineBufferObj.TimeStamp,
                                                                IndexNo = lineBufferObj.LineId
                                                            });
                                                            timestampWhenReplaceRecieved = replaceBufferList[x].TimeStamp;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // With no start at all, every replacement line is
                                                    // appended. From the second line on, the same-stamp
                                                    // flag is true when a line shares its stamp with the
                                                    // previous one, so of two lines at 10:05:09 the
                                                    // second is sent with True. A single
                                                    // FilterCharacters[1] line goes to RemoveBridgeLine
                                                    // and is not stored.
                                                    if (x > 0)
                                                        _isNewLineWithSameTimestamp = (replaceBufferList[x - 1].TimeStamp ==
                                                                                       replaceBufferList[x].TimeStamp);

                                                    var socketData = replaceBufferList[x].TimeStamp + "-" +
                                                                     _isNewLineWithSameTimestamp + "-" + _meetId + "-" +
                                                                     replaceBufferList[x].LineText;

                                                    SetLiveStreamLine(replaceBufferList[x].TimeStamp,
                                                        replaceBufferList[x].LineText);
                                                    Thread.Sleep(5000);
                                                    SendToSocket(socketData, replaceButAddForLocal: true);
                                                    isReplaceCompleted = true;
                                                    if (_isNewLineWithSameTimestamp)
                                                        _isNewLineWithSameTimestamp = false;
                                                    var lineBufferObj = new LineBuffer();
                                                    lineBufferObj.SetLineBuffer(replaceBufferList[x].TimeStamp,
                                                            replaceBufferList[x].LineText, replaceBufferList[x].PageNumber,
                                                            replaceBufferList[x].LineNumber);
                                                    if (lineBufferObj.LineText.Contains(FilterCharacters[1]) && lineBufferObj.LineText.Length == 1)
                                                    {
                                                        RemoveBridgeLine(lineBufferObj);
                                                        continue;
                                                    }
                                                    lineBufferObj.LineId = _lineId++;
                                                    lineBufferList.Add(lineBufferObj);
                                                    AddToList(lineBufferObj, -1);
                                                    SendDbCalls(new
                                                    {
                                                        operation = "push",
                                                        meetId = _meetId,
                                                        tokenList = lineBufferObj.LineText,
                                                        timestamp = lineBufferObj.TimeStamp,
                                                        lineId = lineBufferObj.LineId
                                                    });
                                                    timestamps.Add(new RenderedTimestamps()
                                                    {
                                                        Timestamp = lineBufferObj.TimeStamp,
                                                        IndexNo = lineBufferObj.LineId
                                                    });
                                                    timestampWhenReplaceRecieved = replaceBufferList[x].TimeStamp;
                                                }
                                            }
                                        }

                                        // The buffer is kept only if no line was applied.
                                        if (isReplaceCompleted)
                                        {
                                            replaceLineTSCount = 0;
                                            replaceBufferList.Clear();
                                        }
                                    }

                                    // A known stamp from the R command, or from the last line
                                    // touched above, switches to resume mode so the following
                                    // characters edit that line.
                                    if (timestampWhenReplaceRecieved != "")
                                    {
                                        resumeRecording = true;
                                    }

                                    // Scheduled surplus lines are removed from replaceEndIndex - 1
                                    // downwards, deleteLineCount times, so replaceEndIndex 9 with
                                    // two to delete removes positions 8 and 7. Going downwards
                                    // keeps the remaining lower positions valid after each
                                    // RemoveAt.
                                    if (deleteInBetweenLine)
                                    {
                                        Thread.Sleep(25);
                                        var index = replaceEndIndex - 1;
                                        if (index != -1)
                                        {
                                            for (int l = 0; l < deleteLineCount; l++)
                                            {
                                                if (index != -1)
                                                {
                                                    var indexInList = index;
                                                    var lineId = lineBufferList[index].LineId;
                                                    // Local sessions also drop the line through
                                                    // DeleteLocalSessionLine. Every deletion is
                                                    // remembered in deletedLineIndexes and counted in
                                                    // totalLinesDeletedCount.
                                                    if (isLocalSession)
                                                    {
                                                        DeleteLocalSessionLine(index);
                                                    }
                                                    deletedLineIndexes.Add(index);
                                                    // The socket message joins _meetId, position and
                                                    // LineId with @, for example m1@8@42. It is emitted
                                                    // only while a socket is connected, and each
                                                    // deletion waits one second first.
                                                    var delD = _meetId + "@" + indexInList + "@" + lineId;
                                                    Thread.Sleep(1000);
                                                    if (socket != null && _clientSocketConnected) socket.Emit("deleteBetweenLine", delD);
                                                    isLineDeleted = true;
                                                    totalLinesDeletedCount++;
                                                    // As with single-line deletes, the
                                                    // RenderedTimestamps entry is found before RemoveAt,
                                                    // and lData is removed at the same position.
                                                    if (lineBufferList.Count > 0 && index < lineBufferList.Count)
                                                    {
                                                        var timestampIndex = timestamps.IndexOf(timestamps.Where(x => x.Timestamp == lineBufferList[index].TimeStamp && x.IndexNo == lineBufferList[index].LineId).FirstOrDefault());
                                                        if (timestampIndex != -1) timestamps.RemoveAt(timestampIndex);
                                                        SendDbCalls(new
                                                        {
                                                            operation = "delete",
                                                            meetId = _meetId,
                                                            lineId = lineId,
                                                        });
                                                        lineBufferList.RemoveAt(index);
                                                        lData.RemoveAt(index);
                                                        // If the removed line was the last one, resume mode
                                                        // moves to the stamp of the new last line after a
                                                        // two-second pause.
                                                        if (index == lineBufferList.Count)
                                                        {
                                                            Thread.Sleep(2000);
                                                            timestampWhenReplaceRecieved = lineBufferList[lineBufferList.Count - 1].TimeStamp;
                                                        }
                                                    }

                                                    index -= 1;
                                                }
                                            }
                                        }

                                        // Deletion state is reset so the next replacement starts
                                        // without pending deletes.
                                        deleteInBetweenLine = false;
                                        deleteLineCount = 0;
                                        log.Info("RR : DeleteLineCount Reset (1649)");
                                        replaceEndIndex = -1;
                                    }

                                    // Both stamps are emptied because the R block counts the
                                    // colons in them to decide which stamp a byte belongs to. A
                                    // leftover start stamp would send the next replacement's first
                                    // bytes straight into the end stamp.
                                    _replaceEndTimestamp = "";
                                    _replaceStartTimestamp = "";
                                    continue;
                                }

                                // D (68) after control 2 becomes a pending backspace when the next
                                // character fails isAlphabet; otherwise recording simply restarts.
                                if (utf8_Bytes[i].ToString() == "68" && Equals(_previousChar, '\x0002') &&
                                    !isAlphabet(_previousChar))
                                {
                                    if (!(isAlphabet(line[i + 1]) || isAlphabet(line[i + 1])) || !isAlphabet(line[i + 1]))
                                    {
                                        _commandCode = "D";
                                    }
                                    else
                                    {
                                        _startLineRecording = true;
                                    }
                                }

                                // While T is pending, each byte is one stamp part written as two
                                // digits: bytes 10, 5 and 9 build 10, then 10:05, then 10:05:09.
                                // _timestampRecorded counts the parts.
                                if (_commandCode == "T")
                                {
                                    isLineContainsChar = false;
                                    // Text on the current line ends the same-stamp state, and a
                                    // new stamp ends the post-replacement skip.
                                    if (!(_lineData.ToString().Trim().Length == 0)) _isNewLineWithSameTimestamp = false;
                                    if (_skipFlagAfterReplaceEnd) _skipFlagAfterReplaceEnd = false;
                                    // An empty _timestamp takes the hour. If the last-character T
                                    // path already put an hour there, the byte goes to the else
                                    // branch as the minute.
                                    if (_timestamp == "")
                                    {
                                        _timestampRecorded++;
                                        _timestamp +=
                                            utf8_Bytes[i] > 9
                                                ? utf8_Bytes[i].ToString()
                                                : "0" + utf8_Bytes[i].ToString();
                                    }
                                    else
                                    {
                                        _timestampRecorded++;
                                        var updatedTimestamp =
                                            utf8_Bytes[i] > 9
                                                ? utf8_Bytes[i].ToString()
                                                : "0" + utf8_Bytes[i].ToString();
                                        if (_timestampRecorded == 2 && lineBufferList.Count > 0)
                                        {
                                            var splitChar = new char[] { ':' };
                                            var tsFromList = _previousTimestamp;
                                            if (tsFromList == string.Empty) tsFromList = lineBufferList[lineBufferList.Count - 1].TimeStamp;
                                            var splitTs = tsFromList.Split(splitChar,StringSplitOptions.RemoveEmptyEntries);
                                            if (splitTs.Length == 3)
                                            {
                                                var minute = short.Parse(_timestamp);
                                                var updatedMin = short.Parse(updatedTimestamp);
                                                var lastIndexHour = short.Parse(splitTs[0]);
                                                var listMin = short.Parse(splitTs[1]);

                                                if(minute > lastIndexHour)
                                                {
                                                    if(listMin == 59 && (updatedMin - listMin)<0)
                                                    {
                                                        _useUpdatedMinute = true;
                                                        _previousMinute = updatedTimestamp;
                                                        updatedTimestamp = "00";
                                                    }
                                                }else if(minute == lastIndexHour)
                                                {
                                                    // With the same hour, a previous minute of 00 and a
                                                    // new minute above 15 also arm _useUpdatedMinute.
                                                    // After 11:00:50, a minute of 20 is then stored as
                                                    // 00 by the check just below.
                                                    if(listMin == 0 && updatedMin > 15)
                                                    {
                                                        _useUpdatedMinute = true;
                                                        _previousMinute = updatedTimestamp;
                                                    }
                                                }
                                            }
                                            // While the flag is armed, a minute equal to
                                            // _previousMinute is written as 00, so further stamps
                                            // in the held minute stay at 00. The first different
                                            // minute, for example 04 after 03, disarms it and is
                                            // kept.
                                            if (_useUpdatedMinute && short.Parse(updatedTimestamp) == short.Parse(_previousMinute))
                                            {
                                                updatedTimestamp = "00";
                                            }
                                            if (_useUpdatedMinute && updatedTimestamp != "00")
                                            {
                                                _useUpdatedMinute = false;
                                            }
                                        }
                                        // A byte of 100 or more gives three digits and is cut to
                                        // two, so 123 becomes 12.
                                        if (updatedTimestamp.Length > 2)
                                        {
                                            updatedTimestamp = updatedTimestamp.Substring(0, 2);
                                        }
                                        _timestamp = _timestamp + ":" + updatedTimestamp;
                                    }

                                    // With the third part read, the stamp is complete and becomes
                                    // _currentTimestamp. repBufLineCount and replaceLineTSCount
                                    // count stamps inside an open replacement.
                                    if (_timestampRecorded == 3)
                                    {
                                        if (_startLineReplace) repBufLineCount++;
                                        if (isReplacementDataCollecting) replaceLineTSCount++;
                                        _currentTimestamp = _timestamp;
                                        // Reaching the stamp at which live editing resumed ends
                                        // that state and marks the next line as sharing its stamp.
                                        if (timestampWhenReplaceRecieved != "" && !_startLineReplace &&
                                            timestampWhenReplaceRecieved == _currentTimestamp)
                                        {
                                            timestampWhenReplaceRecieved = "";
                                            _isNewLineWithSameTimestamp = true;
                                        }
                                        else if (_previousTimestamp == _currentTimestamp &&
                                            _lineData.ToString().Trim().Length != 0 && !_startLineReplace)
                                        {
                                            if (_lineData.ToString().Trim().Length == 1 &&
                                                Characters.Contains(e)) _lineData.Clear();
                                            if (_lineData.ToString().Trim().Length != 0)
                                            {
                                                // Committed by the usual Bridge rules under the
                                                // previous stamp, which here equals the new one.
                                                var lineBufferObj = new LineBuffer();
                                                lineBufferObj.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _previousLineNo);
                                                if (!lineBufferObj.LineText.Contains(_bridgeFilterString))
                                                {
                                                    if (lineBufferObj.LineText.Contains(FilterCharacters[1]) && lineBufferObj.LineText.Length == 1)
                                                        RemoveBridgeLine(lineBufferObj);
                                                    else
                                                    {
                                                        lineBufferObj.LineId = _lineId++;
                                                        lineBufferList.Add(lineBufferObj);
                                                        AddToList(lineBufferObj, -1);
                                                        SendDbCalls(new
                                                        {
                                                            operation = "push",
                                                            meetId = _meetId,
                                                            tokenList = lineBufferObj.LineText,
                                                            timestamp = lineBufferObj.TimeStamp,
                                                            lineId = lineBufferObj.LineId
                                                        });
                                                        timestamps.Add(new RenderedTimestamps()
                                                        {
                                                            Timestamp = lineBufferObj.TimeStamp,
                                                            IndexNo = lineBufferObj.LineId
                                                        });
                                                    }
                                                }
                                                else RemoveBridgeLine(lineBufferObj);
                                                _isNewLineWithSameTimestamp = true;

                                                _lineData.Clear();
                                            }
                                        }

                                        // Outside a replacement, any completed stamp clears a
                                        // pending replaced stamp.
                                        if (!_startLineReplace && timestampWhenReplaceRecieved != "") timestampWhenReplaceRecieved = "";
                                        // _bridgeFirstLineFlag, raised when a replacement ends or
                                        // a backspace steps back a line, is lowered by the next
                                        // complete stamp.
                                        _bridgeFirstLineFlag = false;
                                    }

                                    // Commit on stamp change. _currentTimestamp was updated above
                                    // and _previousTimestamp is updated only at the end of this
                                    // block, so for one pass they differ and the text is stored
                                    // under the stamp it followed. Usually they are still equal on
                                    // the first two parts. Example: Hello is typed after 10:05:09;
                                    // when 10:05:12 completes, Hello is committed with 10:05:09.
                                    if (_lineData.Length != 0)
                                    {
                                        if (_previousTimestamp != _currentTimestamp)
                                        {
                                            var lineBufferObj = new LineBuffer();
                                            // The literal sequence TO*E KEPBS is rewritten to
                                            // tokens before storing.
                                            if (_lineData.ToString().Contains("TO*E KEPBS"))
                                            {
                                                _lineData.Replace("TO*E KEPBS", "tokens");
                                            }
                                            lineBufferObj.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _previousLineNo);
                                            // Outside a replacement, non-blank text with a known
                                            // stamp is committed by the usual rules.
                                            if (!_startLineReplace && _previousTimestamp != "")
                                            {
                                                if (!_startLineReplace && _previousTimestamp != "" &&
                                                    _lineData.ToString().Trim().Length != 0)
                                                {
                                                    if (!lineBufferObj.LineText.Contains(_bridgeFilterString))
                                                    {
                                                        if (lineBufferObj.LineText.Contains(FilterCharacters[1]) && lineBufferObj.LineText.Length == 1)
                                                            RemoveBridgeLine(lineBufferObj);
                                                        else
                                                        {
                                                            lineBufferObj.LineId = _lineId++;
                                                            lineBufferList.Add(lineBufferObj);
                                                            AddToList(lineBufferObj, -1);
                                                            SendDbCalls(new
                                                            {
                                                                operation = "push",
                                                                meetId = _meetId,
                                                                tokenList = lineBufferObj.LineText,
                                                                timestamp = lineBufferObj.TimeStamp,
                                                                lineId = lineBufferObj.LineId
                                                            });
                                                            timestamps.Add(new RenderedTimestamps()
                                                            {
                                                                Timestamp = lineBufferObj.TimeStamp,
                                                                IndexNo = lineBufferObj.LineId
                                                            });
                                                        }
                                                    }
                                                    else RemoveBridgeLine(lineBufferObj);
                                                }
                                            }

                                            // Inside a replacement, the same text goes to
                                            // replaceBufferList instead, unless it is blank or
                                            // contains _bridgeFilterString.
                                            if (_startLineReplace && _previousTimestamp != "")
                                            {
                                                if (lineBufferObj.LineText.Trim().Length > 0 && !_lineData.ToString().Contains(_bridgeFilterString))
                                                    replaceBufferList.Add(lineBufferObj);
                                            }

                                            // The text is cleared after this pass even if neither
                                            // branch stored it, for example when no previous stamp
                                            // exists.
                                            _lineData.Clear();
                                        }
                                        else if (_startLineReplace && _previousTimestamp != "")
                                        {
                                            var lineBufferObjNew = new LineBuffer();
                                            lineBufferObjNew.SetLineBuffer(_previousTimestamp, _lineData.ToString(),
                                                _pageNo, _previousLineNo);
                                            if (lineBufferObjNew.LineText.Trim().Length > 0 && !_lineData.ToString().Contains(_bridgeFilterString))
                                            {
                                                replaceBufferList.Add(lineBufferObjNew);
                                                _lineData.Clear();
                                            }
                                        }

                                        // Text typed before any stamp is known is discarded.
                                        if (_previousTimestamp == "")
                                        {
                                            _lineData.Clear();
                                        }
                                    }

                                    // With the stamp finished, the counters reset, isTsRecorded is
                                    // set so the next control 3 opens recording, and the stamp
                                    // becomes _previousTimestamp for the line that follows.
                                    if (_timestampRecorded == 3)
                                    {
                                        _timestampRecorded = 0;
                                        if (_commandCode == "T")
                                        {
                                            isTsRecorded = true;
                                        }
                                        _previousTimestamp = _timestamp.Equals("00:00:00")?_currentTimestamp:_timestamp;
                                        _timestamp = "";
                                        _commandCode = "";
                                        _skipCharNew = false;
                                    }

                                }

                                // For a pending backspace, the last character is removed and the
                                // shorter line goes to SetLiveStreamLine. The socket send happens
                                // only with a known stamp once the line has been sent live before.
                                // With nothing left to remove, D stays pending and is tried again
                                // on the next character.
                                if (_commandCode == "D")
                                {
                                    if (_lineData.Length != 0)
                                    {
                                        _lineData.Remove(_lineData.Length - 1, 1);
                                        var socketData = _previousTimestamp + "-" + false + "-" + _meetId + "-" + _lineData;
                                        SetLiveStreamLine(_previousTimestamp, _lineData.ToString());
                                        if (_previousTimestamp != "" && isLineContainsChar) SendToSocket(socketData, _lineId.ToString());

                                        _startLineRecording = true;
                                        _commandCode = "";
                                        // A backspace that empties the line steps back into the
                                        // previous line. The last QuavaRioUILine entry is removed
                                        // and SendUpdatedObject gets a bridgeData object with
                                        // IsremoveLine. If an entry remains, its stamp and text
                                        // load into _previousTimestamp and _lineData so further
                                        // backspaces edit it.
                                        if (_lineData.Length == 0)
                                        {
                                            if (QuavaRioUILine.Count > 0)
                                            {
                                                // pageNumber and lineNumber take the removed entry's
                                                // values before it is dropped.
                                                pageNumber = Convert.ToInt32(QuavaRioUILine[QuavaRioUILine.Count - 1].pageNo);
                                                lineNumber = Convert.ToInt32(QuavaRioUILine[QuavaRioUILine.Count - 1].lineNo);
                                                var obj = new
                                                {
                                                    operation = "bridgeData",
                                                    isBridge = false,
                                                    currentLineId = QuavaRioUILine[QuavaRioUILine.Count - 1].lineId,
                                                    IsremoveLine = true
                                                };
                                                SendUpdatedObject(obj);
                                                QuavaRioUILine.RemoveAt(QuavaRioUILine.Count - 1);
                                                log.Info("Bridge previous line backspace executed....");
                                                if (QuavaRioUILine.Count > 0)
                                                {
                                                    _previousTimestamp = QuavaRioUILine[QuavaRioUILine.Count - 1].timestamp;
                                                    _lineData.Append(QuavaRioUILine[QuavaRioUILine.Count - 1].streamData);
                                                }
                                            }
                                            if(QuavaRioUILine.Count == 0)
                                            {
                                                pageNumber = 1;
                                                lineNumber = 1;
                                            }
                                            _bridgeFirstLineFlag = true;
                                            // The position of the restored stamp in lineBufferList
                                            // is only logged; the list is not changed here.
                                            var index = lineBufferList.IndexOf(lineBufferList.Where(p => p.TimeStamp == _previousTimestamp).FirstOrDefault());
                                            if (index > -1 && index < lineBufferList.Count)
                                            {
                                                log.Info("Removed at "+index +" "+ _previousTimestamp);
                                            }
                                            // The first emptying records its stamp and skips the
                                            // rest of this character.
                                            if (_deletedLineTimestamp == "")
                                            {
                                                _deletedLineTimestamp = _previousTimestamp;
                                                continue;
                                            }
                                            // Repeated emptyings on the same stamp are counted.
                                            // After more than three repeats both stamps are
                                            // cleared, which stops live sends and commits until
                                            // the next stamp completes. A different stamp restarts
                                            // the count.
                                            if (_previousTimestamp == _deletedLineTimestamp)
                                            {
                                                _sameTimestampDeleteManyTimes++;
                                                if (_sameTimestampDeleteManyTimes > 3)
                                                {
                                                    _currentTimestamp = "";
                                                    _previousTimestamp = "";
                                                }
                                            }
                                            else
                                            {
                                                _deletedLineTimestamp = _previousTimestamp;
                                                _sameTimestampDeleteManyTimes = 0;
                                            }
                                        }
                                    }
                                }

                                // While R is pending, each byte becomes a two-digit part of the
                                // replacement range. The first three build _replaceStartTimestamp,
                                // one byte is then passed over, and the next three build
                                // _replaceEndTimestamp.
                                if (_commandCode == "R")
                                {
                                    char ch = ':';
                                    // Colons show how far a stamp is built: an empty string splits
                                    // into one part (0 colons) and 10:05 into two (1 colon). At
                                    // two colons the start is complete.
                                    int countStart = _replaceStartTimestamp.Split(ch).Length - 1;
                                    int countEnd = _replaceEndTimestamp.Split(ch).Length - 1;
                                    if (countStart < 2)
                                    {
                                        if (_replaceStartTimestamp == "")
                                        {
                                            _replaceTimestampRecorded++;
                                            _replaceStartTimestamp +=
                                                utf8_Bytes[i] > 9
                                                    ? utf8_Bytes[i].ToString()
                                                    : "0" + utf8_Bytes[i].ToString();
                                        }
                                        else
                                        {
                                            _replaceTimestampRecorded++;
                                            var updatedTimestamp =
                                                utf8_Bytes[i] > 9
                                                    ? utf8_Bytes[i].ToString()
                                                    : "0" + utf8_Bytes[i].ToString();
                                            _replaceStartTimestamp = _replaceStartTimestamp + ":" +
                                                                     updatedTimestamp;
                                        }

                                        // Reset after three parts so the end stamp counts from
                                        // zero.
                                        if (_replaceTimestampRecorded == 3)
                                        {
                                            _replaceTimestampRecorded = 0;
                                        }
                                    }
                                    else
                                    {
                                        // While _skipCharNew is false the byte is only passed
                                        // over; the step at the end of this branch turns it true,
                                        // so the following bytes build the end stamp.
                                        if (_skipCharNew)
                                        {
                                            if (_replaceEndTimestamp == "")
                                            {
                                                _replaceTimestampRecorded++;
                                                _replaceEndTimestamp +=
                                                    utf8_Bytes[i] > 9
                                                        ? utf8_Bytes[i].ToString()
                                                        : "0" + utf8_Bytes[i].ToString();
                                            }
                                            else
                                            {
                                                _replaceTimestampRecorded++;
                                                var updatedTimestamp =
                                                    utf8_Bytes[i] > 9
                                                        ? utf8_Bytes[i].ToString()
                                                        : "0" + utf8_Bytes[i].ToString();
                                                if (countEnd < 2)
                                                {
                                                    _replaceEndTimestamp = _replaceEndTimestamp + ":" +
                                                                           updatedTimestamp;
                                                }
                                            }

                                            // After the third end part, the R command is complete
                                            // and _commandCode is cleared.
                                            if (_replaceTimestampRecorded == 3)
                                            {
                                                _commandCode = "";
                                                _skipCharNew = false;
                                                _replaceTimestampRecorded = 0;
                                            }

                                        }

                                        // Set after every byte in this branch, including the one
                                        // that completes the end stamp; completing a timestamp
                                        // clears it again.
                                        _skipCharNew = true;
                                    }
                                }

                                // Bottom-of-loop bookkeeping for the next character's command
                                // checks. Paths that continue earlier either set these themselves
                                // or leave them unchanged.
                                _previousChar = e;
                                _previousByte = q;
                            }
                        }
                    }
                    else if (_transcriptionProtocol == "CaseView")
                    {
                        // In CaseView, byte 8 (ASCII backspace) is counted in slashBCount and
                        // handled below, while other text is cut into lines by marker bytes. Lines
                        // go into cvLineBufferList and lData without timestamps of their own;
                        // _previousTimestamp is only passed along.
                        if (utf8_Bytes[i].ToString() == "8") slashBCount++;

                        // s is the raw byte at this position, or the last byte of buffer when
                        // buffer is shorter. The marker sets are tested against it, not against
                        // the decoded character.
                        int s = buffer[buffer.Length - 1];
                        if (i <= buffer.Length - 1) s = buffer[i];

                        // The first chunk containing a newline or a tab switches CaseView to
                        // plain-text handling, and nothing in this method switches it back.
                        // Pending text is committed and sent once, and from then on every
                        // character goes to ProcessPlainTextFile. The message joins isNewLine,
                        // stamp, False, False, _meetId and text with hyphens.
                        if (!_plainTextFileFlag)
                        {
                            _plainTextFileFlag = line.Contains('\n') || line.Contains('\t');
                            if (_plainTextFileFlag && _lineData.Length > 0)
                            {
                                var lineBufferObj = new CVLineBuffer();
                                lineBufferObj.SetCVLineBuffer(_lineData.ToString());
                                cvLineBufferList.Add(lineBufferObj);
                                lData.Add(new LineData() { text = _lineData.ToString(), timestamp = _previousTimestamp, lineId = _lineId.ToString() });
                                SendDbCalls(new
                                {
                                    operation = "push",
                                    meetId = _meetId,
                                    tokenList = _lineData.ToString()
                                });
                                var data = isNewLine + "-" + _previousTimestamp + "-" + false + "-" + false + "-" + _meetId + "-" + _lineData;
                                SendToSocket(data, _lineId.ToString());
                            }
                        }

                        // The first accepted character, or a chunk that begins with a tab, starts
                        // the first line through SetCaseViewNewLineVariables.
                        if (isCvFirstLine && isAlphabet(line[i]))
                        {
                            isCvFirstLine = false;
                            SetCaseViewNewLineVariables();
                        }
                        else if (isCvFirstLine && line[0] == '\t')
                        {
                            isCvFirstLine = false;
                            SetCaseViewNewLineVariables();
                        }
                        // Reset for each character; only pulling a line back for editing sets it.
                        cvLineReplaceIndex = -1;
                        if (_plainTextFileFlag) ProcessPlainTextFile(line, i);
                        else
                        {
                            // A backspace with text on the line removes the last character, unless
                            // that line was just pulled back for editing.
                            if (utf8_Bytes[i].ToString() == "8")
                            {
                                if (_lineData.Length != 0)
                                {
                                    // After a line has been pulled back, backspaces are counted
                                    // instead of applied until the count reaches
                                    // newLineCharSetCount. With the count at 1 after the pull-back
                                    // and newLineCharSetCount at 6, the next five backspaces are
                                    // swallowed, and the mode then ends.
                                    if (_isPreviousLineBackspace && !isOnlyOneCharDefineNewLine)
                                    {
                                        _previousBackspaceCounter++;
                                        if (_previousBackspaceCounter == newLineCharSetCount)
                                        {
                                            _previousBackspaceCounter = 0;
                                            newLineCharSetCount = 6;
                                            _isPreviousLineBackspace = false;
                                        }
                                        if (isOnlyOneCharDefineNewLine)
                                        {
                                            _previousBackspaceCounter = 0;
                                            _isPreviousLineBackspace = false;
                                        }
                                        continue;
                                    }
                                    // Emptying the line waits one second and marks it deleted, so
                                    // the message below carries the delete flag. In
                                    // single-character new-line mode,
                                    // _isSkipSingleCharInPreviousLine is also set.
                                    _lineData.Remove(_lineData.Length - 1, 1);
                                    if (_lineData.Length == 0)
                                    {
                                        Thread.Sleep(1000);
                                        _isCurrentlyRemoved = true;
                                        _isDeleteCaseViewLine = true;
                                        if (isOnlyOneCharDefineNewLine)
                                            _isSkipSingleCharInPreviousLine = true;
                                    }
                                    else
                                    {
                                        _isDeleteCaseViewLine = false;
                                        _isCurrentlyRemoved = false;
                                    }
                                    // A backspace right after a new line began only clears the
                                    // new-line state and sends nothing.
                                    if (isNewLine)
                                    {
                                        isNewLine = false;
                                        _isDeleteCaseViewLine = false;
                                        continue;
                                    }
                                    // The message fields are isNewLine, stamp, delete flag,
                                    // _deleteLineInCachedFile, _meetId and text, joined by
                                    // hyphens.
                                    var data = isNewLine + "-" + _previousTimestamp + "-" + _isDeleteCaseViewLine + "-" + _deleteLineInCachedFile + "-" + _meetId + "-" + _lineData;
                                    SendToSocket(data, _lineId.ToString());
                                }
                                else if (cvLineBufferList.Count > 0)
                                {
                                    _isPreviousLineBackspace = true;
                                    _previousBackspaceCounter++;
                                    if (isNewLine) isNewLine = false;
                                    _isDeleteCaseViewLine = true;
                                    cvLineReplaceIndex = cvLineBufferList.Count - 1;
                                    _lineData = new StringBuilder(cvLineBufferList[cvLineReplaceIndex].lineText);
                                    if (!_isSkipSingleCharInPreviousLine)
                                    {

                                    }
                                    else
                                        _isSkipSingleCharInPreviousLine = false;
                                    var data = isNewLine + "-" + _previousTimestamp + "-" + _isDeleteCaseViewLine + "-" + cvLineReplaceIndex + "-" + _meetId + "-" + _lineData;
                                    SendToSocket(data, _lineId.ToString());
                                    if (cvLineBufferList.Count > 0 && cvLineBufferList.Count - 1 < cvLineBufferList.Count)
                                    {
                                        cvLineBufferList.RemoveAt(cvLineBufferList.Count - 1);
                                        lData.RemoveAt(lData.Count - 1);
                                        _lineId--;
                                        SendDbCalls(new
                                        {
                                            operation = "delete",
                                            meetId = _meetId
                                        });
                                    }

                                    if (_isDeleteCaseViewLine) _isDeleteCaseViewLine = false;
                                }
                                else
                                {
                                    // With nothing committed yet, the backspace only resets
                                    // new-line state.
                                    SetCaseViewNewLineVariables();
                                }

                                // Remembered so that a blank line ended by a new-line sequence can
                                // send a delete message.
                                isPreviousCharIsBackspace = true;
                            }
                            else
                            {
                                // Before any CaseView line exists, a run of spaces counts as a
                                // line start: spaces at 5, 6 and 7 reach a count of 3 and start
                                // the first line. Distances are measured from the first space of
                                // the run, and a space more than two positions after it resets the
                                // count.
                                if (utf8_Bytes[i].ToString() == "32" &&
                                    cvLineBufferList.Count == 0)
                                {
                                    if (newLineRecievedCount == 0)
                                    {
                                        newLineRecievedCount++;
                                        newLineRecievedIndex = i;
                                    }

                                    if (newLineRecievedCount > 0 && (i - newLineRecievedIndex == 1 ||
                                        i - newLineRecievedIndex == 2))
                                    {
                                        newLineRecievedCount++;
                                        if (newLineRecievedCount == 3)
                                        {
                                            if (isCvFirstLine)
                                            {
                                                isCvFirstLine = false;
                                                SetCaseViewNewLineVariables();
                                            }
                                        }
                                    }
                                    if (i - newLineRecievedIndex > 2)
                                        newLineRecievedIndex = newLineRecievedCount = 0;
                                }


                                else if (!isAlphabet(line[i]) &&
                                         CvNewLineSetStartChars.Contains(s) && !isCVNewLineCharIdentify)
                                {
                                    isCVNewLineCharIdentify = true;
                                    startRecording = false;
                                    newLineCharCount++;
                                    if (isOnlyOneCharDefineNewLine)
                                    {
                                        newLineCharCount = 0;
                                        isCVNewLineCharIdentify = false;
                                        if (_lineData.ToString().Trim() != "")
                                        {
                                            cvLineBufferList.Add(new CVLineBuffer() { lineText = _lineData.ToString() });
                                            lData.Add(new LineData() { text = _lineData.ToString(), timestamp = _previousTimestamp, lineId = _lineId.ToString() });
                                            SendDbCalls(new
                                            {
                                                operation = "push",
                                                meetId = _meetId,
                                                tokenList = _lineData.ToString()
                                            });
                                            isPreviousCharIsBackspace = false;
                                        }

                                        SetCaseViewNewLineVariables();
                                    }

                                    continue;
                                }

                                // Inside a sequence every character is counted, and U+FFFD (65533)
                                // ends it. Non-blank text is committed. If the line was left blank
                                // right after a backspace, lines exist and an earlier sequence has
                                // already finished, a delete message is sent instead.
                                if (isCVNewLineCharIdentify)
                                {
                                    newLineCharCount++;
                                    if (!isAlphabet(line[i]) && line[i] == 65533)
                                    {
                                        newLineCharCount = 0;
                                        if (_lineData.ToString().Trim() != "")
                                        {
                                            cvLineBufferList.Add(new CVLineBuffer() { lineText = _lineData.ToString() });
                                            lData.Add(new LineData() { text = _lineData.ToString(), timestamp = _previousTimestamp, lineId = _lineId.ToString() });
                                            SendDbCalls(new
                                            {
                                                operation = "push",
                                                meetId = _meetId,
                                                tokenList = _lineData.ToString()
                                            });
                                            isPreviousCharIsBackspace = false;
                                        }
                                        else if (counter != 0 && _lineData.ToString().Trim().Length == 0 && isPreviousCharIsBackspace && cvLineBufferList.Count > 0)
                                        {
                                            isPreviousCharIsBackspace = false;
                                            Thread.Sleep(1000);
                                            _isDeleteCaseViewLine = true;
                                            if (isNewLine) isNewLine = false;
                                            var data = isNewLine + "-" + _previousTimestamp + "-" + _isDeleteCaseViewLine + "-" + _deleteLineInCachedFile + "-" + _meetId + "-" + _lineData;
                                            SendToSocket(data, _lineId.ToString());
                                            if (_isDeleteCaseViewLine) _isDeleteCaseViewLine = false;
                                        }
                                        counter++;
                                        isCVNewLineCharIdentify = false;
                                        SetCaseViewNewLineVariables();
                                    }
                                    else if (newLineCharCount == 6)
                                    {
                                        isOnlyOneCharDefineNewLine = true;
                                        newLineCharCount = 0;
                                        isCVNewLineCharIdentify = false;
                                        if (_lineData.ToString().Trim() != "")
                                        {
                                            cvLineBufferList.Add(new CVLineBuffer() { lineText = _lineData.ToString() });
                                            lData.Add(new LineData() { text = _lineData.ToString(), timestamp = _previousTimestamp, lineId = _lineId.ToString() });
                                            SendDbCalls(new
                                            {
                                                operation = "push",
                                                meetId = _meetId,
                                                tokenList = _lineData.ToString()
                                            });
                                            isPreviousCharIsBackspace = false;
                                        }

                                        SetCaseViewNewLineVariables();
                                    }
                                }

                                else if (!isCVNewLineCharIdentify && CvNewLineSetEndChars.Contains(s))
                                {
                                    isCVNewLineCharIdentify = false;
                                    isOnlyOneCharDefineNewLine = true;
                                    if (_lineData.ToString().Trim() != "")
                                    {
                                        cvLineBufferList.Add(new CVLineBuffer() { lineText = _lineData.ToString() });
                                        lData.Add(new LineData() { text = _lineData.ToString(), timestamp = _previousTimestamp, lineId = _lineId.ToString() });
                                        SendDbCalls(new
                                        {
                                            operation = "push",
                                            meetId = _meetId,
                                            tokenList = _lineData.ToString()
                                        });
                                        isPreviousCharIsBackspace = false;
                                    }

                                    SetCaseViewNewLineVariables();
                                }

                                // While recording, a line emptied by deletion restarts new-line
                                // state before new text arrives.
                                if (startRecording)
                                {
                                    if (_isDeleteCaseViewLine && _lineData.Length == 0)
                                    {
                                        SetCaseViewNewLineVariables();
                                        _isDeleteCaseViewLine = false;
                                    }

                                    // SetIgnoreCharFlag decides from this character whether it is
                                    // kept.
                                    SetIgnoreCharFlag(line[i]);
                                    if (!_ignoreCharFlag && !isCVNewLineCharIdentify)
                                    {
                                        // While cvNewLineRecCnt is 0, a character that isAlphabet
                                        // rejects only raises it, so that one character is
                                        // dropped. Every other kept character is appended as the
                                        // raw byte from buffer, not the decoded character.
                                        if (cvNewLineRecCnt == 0 && !isAlphabet(line[i]))
                                            cvNewLineRecCnt++;
                                        else
                                        {
                                            char c1 = Convert.ToChar(buffer[i]);
                                            _lineData.Append(c1.ToString());
                                        }

                                        // _isNewFlagAndCharOccur records that the line holds
                                        // visible text.
                                        if (_lineData.ToString().Trim().Length > 0) _isNewFlagAndCharOccur = true;
                                    }

                                    if (isNewLine)
                                    {
                                        newLineRecievedCount = 0;
                                        newLineRecievedIndex = 0;
                                    }

                                    // Non-blank text is sent live after every kept character, and
                                    // newLineCharSetCount returns to 6 for the next pull-back.
                                    if (_lineData.ToString().Trim() != "" && !isCVNewLineCharIdentify)
                                    {
                                        if (!(newLineCharSetCount == 6)) newLineCharSetCount = 6;
                                        var data = isNewLine + "-" + _previousTimestamp + "-" + _isDeleteCaseViewLine + "-" +
                                                   _deleteLineInCachedFile + "-" + _meetId + "-" + _lineData;
                                        SendToSocket(data, _lineId.ToString());
                                        if (isNewLine)
                                        {
                                            isNewLine = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // With recording off, characters other than U+FFFD are
                                    // appended only if they pass isAlphabet and startRecording has
                                    // become true.
                                    SetIgnoreCharFlag(line[i]);
                                    if (line[i] != 65533)
                                    {
                                        if (isAlphabet(line[i]) && startRecording) _lineData.Append(line[i].ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Unhandled exception occurred : {e}");
                log.Info("Unhandled exception occurred (3673) : " + e.StackTrace);
            }

            // Runs after normal parsing, a break, or a caught exception. It sits outside the try,
            // so an exception from it reaches the caller.
            SaveCurrentSession();
        }


        #endregion
    }
}
