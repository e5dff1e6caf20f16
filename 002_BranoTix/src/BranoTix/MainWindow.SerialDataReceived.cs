/*
 * Decodes a live transcription stream arriving on a serial port into transcript lines, which are
 * kept in memory, sent to connected clients and recorded through database calls. Each DataReceived
 * event reads the waiting bytes and holds them back while no client socket, local session or
 * network is available. It then walks them one char at a time under the mode named by
 * _transcriptionProtocol: a control-code grammar for the two Bridge modes, or a backspace and
 * newline-sequence grammar for CaseView. A chunk can end in the middle of a command, so nearly all
 * parsing state lives in fields that persist between events, and an unfinished command is carried
 * into the next chunk.
 */
using Fleck;
using GraphQL;
using GraphQL.Common.Request;
using log4net;
using LogLevel = log4net.Core.Level;
using Microsoft.Win32;
using BranoTix.Models;
using Quobject.EngineIoClientDotNet.Client;
using Quobject.SocketIoClientDotNet.Client;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Linq.Expressions;
using System.Management;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using WebSocketSharp;
using WebSocketSharp.Server;
using File = System.IO.File;
using Timer = System.Timers.Timer;

namespace BranoTix
{
    public partial class MainWindow : Window
    {
        #region Class Methods

        /// <summary>
        /// Handler for the serial port's DataReceived event; the SerialPort that raised it comes in
        /// as sender. It returns nothing and lets no exception escape, because every failure is
        /// caught and logged further down, so a bad chunk only stops its own processing. It runs
        /// once per chunk, and a chunk may hold part of a command, several commands or several
        /// lines. That is why the decoder's state lives in fields and not in locals, and why the
        /// order in which chunks arrive matters.
        /// </summary>
        private void SerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // The outer try catches anything thrown outside the two inner blocks, including from
            // SaveCurrentSession at the end, and only logs it.
            try
            {
                // Set on every event, even when the chunk below is only parked and never decoded.
                isLiveDataStreaming = true;
                SerialPort port = (SerialPort)sender;
                // 8 * 60 * 60 = 28800, the number of seconds from midnight to 8:00 as the trailing
                // comment says; the field is put back to that value on every event.
                seconds = 8 * 60 * 60; // 8am
                // indata starts empty so that, if the read below throws before assigning it, data
                // is sized to zero further down and the decoding loop runs no iterations.
                string indata = "";
                byte[] data = new byte[] { };

                // bytesArray keeps the raw bytes next to the decoded text. It is used wherever the
                // raw value matters: the 253 case, the CaseView decoder, and the bytes carried
                // over to the next event.
                byte[] bytesArray = new byte[] { };

                // This inner try covers reading and buffering only; if it fails, decoding below
                // still runs with whatever indata and bytesArray hold at that point.
                try
                {
                    // Both Bridge modes read the same way. What sets them apart from the other
                    // branch is the carry-over: when the Bridge decoder stops on an unfinished
                    // command, it leaves the chars in _commandCodesData and the bytes in
                    // _commandCodesByte.
                    if (_transcriptionProtocol == "Bridge" || _transcriptionProtocol == "BridgeAlternate")
                    {
                        // BytesToRead is sampled once and exactly that many bytes are asked for.
                        // bytesRead is not consulted afterwards; the decoding uses the full array
                        // length.
                        int bytes = port.BytesToRead;
                        bytesArray = new byte[bytes];
                        int bytesRead = port.Read(bytesArray, 0, bytes);
                        // Encoding.UTF8 turns bytes that are not valid UTF-8 into U+FFFD and a
                        // valid multi-byte sequence into fewer chars than bytes. So indata and
                        // bytesArray match index for index only while every byte is plain ASCII,
                        // and the raw-byte lookups below are guarded with i <= bytesArray.Length -
                        // 1 to stay in range.
                        indata = Encoding.UTF8.GetString(bytesArray, 0, bytesArray.Length);
                        // The raw bytes are logged before any buffering or early return, so the
                        // log file holds the stream exactly as received even for chunks that are
                        // only parked.
                        StoreDataInLogFile(bytesArray);
                        // A non-empty _commandCodesData means the previous chunk ended on a
                        // command whose argument had not arrived. Its chars go in front of the new
                        // text and its bytes in front of the new bytes, so the command is decoded
                        // together with what follows it. Example: if the last chunk ended with the
                        // pair X Y and this chunk starts with Z, the decoder sees X Y Z.
                        if (_commandCodesData != "")
                        {
                            indata = _commandCodesData + indata;
                            _commandCodesData = string.Empty;
                            for (int i = 0; i < bytesArray.Length; i++)
                                _commandCodesByte.Add(bytesArray[i]);
                            bytesArray = _commandCodesByte.ToArray();
                            // A fresh list replaces the consumed one, so saved command bytes are
                            // prepended exactly once.
                            _commandCodesByte = new List<byte>();
                        }
                    }
                    else
                    {
                        // flagCount goes from 0 to 1 on the first event that arrives while
                        // _plainTextFileFlag is false; nothing in this handler lowers it again.
                        if (!_plainTextFileFlag && flagCount == 0)
                        {
                            flagCount++;
                        }

                        int bytes = port.BytesToRead;
                        bytesArray = new byte[bytes];
                        int bytesRead = port.Read(bytesArray, 0, bytes);
                        indata = Encoding.UTF8.GetString(bytesArray, 0, bytesArray.Length);
                        StoreDataInLogFile(bytesArray);
                        if (!_plainTextFileFlag && flagCount == 0)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        // The space-run counters used before the first CaseView line restart with
                        // every chunk, so a run of spaces is only recognised when it falls inside
                        // one chunk.
                        newLineRecievedCount = 0;
                        newLineRecievedIndex = 0;
                    }

                    // CalculateTotalBytes sees the decoded text of every chunk, including chunks
                    // that are parked below and decoded later.
                    CalculateTotalBytes(indata);
                    // With neither a client socket nor a local session, the text is parked in
                    // _incommingData and the event ends. The return skips both the decoder and the
                    // SaveCurrentSession call at the end. Only the text is parked; the raw bytes
                    // of a parked chunk are rebuilt from its chars when it is flushed.
                    if (!(_clientSocketConnected) && !isLocalSession)
                    {
                        _incommingData.Append(indata);
                        return;
                    }
                    else
                    {
                        // Once a socket or local session exists, parked text is flushed in front
                        // of this chunk. Its bytes are rebuilt by casting each char to a byte,
                        // which keeps only the low eight bits of each char. The new text follows
                        // the parked text, and the buffer is cleared so nothing is flushed twice.
                        if ((_clientSocketConnected || isLocalSession) && _incommingData.Length > 0)
                        {
                            bytesArray = _incommingData.ToString().Select(c => (byte)c).Concat(bytesArray).ToArray();
                            _incommingData.Append(indata);
                            indata = _incommingData.ToString();
                            _incommingData.Clear();
                        }
                    }

                    // A local session with no socket hands the flushed text and bytes to
                    // LocalDataStreaming and stops; data is still the empty array at this point,
                    // and no network check or decoding happens here.
                    if (isLocalSession && !(_clientSocketConnected))
                    {
                        LocalDataStreaming(indata, data, bytesArray);
                        return;
                    }

                    //Handle offline scenario
                    CheckForInternetConnection();
                    // isNetConnection is read straight after CheckForInternetConnection runs.
                    // Without a network the text is held in tempData and the event ends, again
                    // with no decoding and no session save.
                    if (!(isNetConnection))
                    {
                        tempData.Append(indata);
                        return;
                    }
                    else
                    {
                        if (isNetConnection && !(_clientSocketConnected))
                        {
                            tempData.Append(indata);
                            return;
                        }
                        // When the network is back and the socket is open, text held during the
                        // outage goes in front of this chunk, just as the parked text does above.
                        // For the Bridge modes the handler first sleeps five seconds, which holds
                        // up this event for that long.
                        if (isNetConnection && _clientSocketConnected && (tempData.Length > 0))
                        {
                            if (_transcriptionProtocol == "Bridge" || _transcriptionProtocol == "BridgeAlternate")
                                System.Threading.Thread.Sleep(5000);
                            bytesArray = tempData.ToString().Select(c => (byte)c).Concat(bytesArray).ToArray();
                            tempData.Append(indata);
                            indata = tempData.ToString();
                            tempData.Clear();
                        }
                    }
                }
                catch (Exception ex1)
                {
                    Console.WriteLine("Connection Closed/Interrupted");
                    log.Info($"Connection Closed/Interrupted (758) : {ex1}");
                }
               
                // data gets one slot per decoded char and is filled inside the loop, so the Bridge
                // grammar compares numeric values (2, 3, 68, 253 and so on) rather than chars.
                if(indata != null)
                {
                    data = new byte[indata.Length];
                }

                try
                {
                    // Decoding runs only once a session id is assigned and the peer connection has
                    // been sent. Before that the chunk is logged and counted but otherwise
                    // dropped, although SaveCurrentSession still runs afterwards.
                    if (isAssignedSessionId && isPeerConnectionSend)
                    {
                        // i is also moved forward inside the body by GetSkipCharCount, and
                        // continue or break end a char's processing early, so not every char
                        // reaches the bookkeeping at the bottom of each block.
                        for (int i = 0; i < data.Length; i++)
                        {
                            // A cast from char to byte keeps the low eight bits: an ASCII char
                            // gives its own code, and the U+FFFD replacement char gives 0xFD,
                            // which is 253. That is why a data value of 253 marks a byte that did
                            // not decode.
                            data[i] = (byte)indata[i];

                            #region BridgeProcessing

                            if (_transcriptionProtocol == "Bridge")
                            {
                                char charData = indata[i];
                                // byteData starts as the chunk's last raw byte and is replaced by
                                // the byte at i when i is in range. If bytesArray is empty this
                                // index throws, the catch at the bottom logs it, and the rest of
                                // the chunk is not decoded.
                                byte byteData = bytesArray[bytesArray.Length - 1];
                                //BridgeAlternative mode on 
                                //Replace Line (ED) --> Replace Page (DT) --> Next Page (NT)
                                /*Replace Line (ED)*/
                                if ((_endLineFlagCounter == 1) && charData == 'T' && _previousChar == '\u0002')
                                {
                                    _replaceCurrentLine = true;
                                    if (_isNewLineWithSameTimestampDummy) _isNewLineWithSameTimestampDummy = false;
                                    _endLineFlagCounter = 0;
                                    _transcriptionProtocol = "BridgeAlternate";

                                }
                                else if ((_endLineFlagCounter == 1) && charData != 'T')
                                {
                                    _endLineFlagCounter = 0;
                                }
                                /*-----------------*/
                                if (i <= bytesArray.Length - 1)
                                    byteData = bytesArray[i];

                                bool skipChar = false;
                                // isChar is computed once per char and reused by every test below.
                                bool isChar = isAlphabet(charData);

                                // isTsRecorded is set when a timestamp's third field has been
                                // read. The first byte 3 after that turns line recording back on,
                                // so the text of a line is collected from that point onward.
                                if (isTsRecorded && (Convert.ToInt32(data[i]) == 3))
                                {
                                    isTsRecorded = false;
                                    _startLineRecording = true;
                                }


                                // A command char that is the last char of the chunk cannot see its
                                // argument yet. It is saved together with the char before it, and
                                // both raw bytes, and the loop stops; the top of the next event
                                // puts them in front of the new chunk. Which values count as
                                // commands comes from the Commands collection.
                                if (Commands.Contains(Convert.ToInt32(data[i])) && !(isAlphabet(_previousChar)) && i == indata.Length - 1)
                                {
                                    _commandCodesData = $"{_previousChar}{charData}";
                                    _commandCodesByte.Add(_previousByte);
                                    _commandCodesByte.Add(byteData);
                                    break;
                                }

                                #region Define Job
                                if (charData == 0x0C && _commandCode == "")
                                {
                                    _defineJobFlag = true;
                                    _previousChar = charData;
                                    _previousByte = byteData;
                                    continue;
                                }
                                //Check for STX (0x03)
                                if (_defineJobFlag && charData == '\u0003')
                                {
                                    //Update Reporter Names
                                    if (_reporterNames.Length > 0 && _reporterNames.ToString().Contains('\t'))
                                    {
                                        // The collected block is split on tabs. When the first two
                                        // parts are both non-empty they go to
                                        // ReplaceLineInBufferList together with the id and index
                                        // of the last buffered line, and line recording restarts.
                                        // Example: "A\tB" gives arr[0] "A" and arr[1] "B". A block
                                        // without a tab, or with an empty first or second part, is
                                        // simply discarded.
                                        var arr = _reporterNames.ToString().Split('\t');
                                        if (arr[0] != "" && arr[1] != "")
                                        {
                                            if (lineBufferList.Count > 0)
                                            {
                                                int lastIndex = lineBufferList.Count - 1;
                                                int lineId = lineBufferList[lastIndex].LineId;
                                                ReplaceLineInBufferList(arr[0], arr[1], lineId, lastIndex);
                                                _startLineRecording = true;
                                            }
                                        }
                                    }

                                    //stop Recording Define Job Char
                                    _defineJobFlag = false;
                                    _reporterNames.Clear();

                                }

                                if (_defineJobFlag)
                                    _reporterNames.Append(charData);

                                #endregion


                                if (i + 1 < indata.Length && !isAlphabet(indata[i + 1]) && !isAlphabet(_previousChar) && '\u0002'.Equals(_previousChar) && (data[i].ToString() == "82" || data[i].ToString() == "70" || data[i].ToString() == "78" || data[i].ToString() == "84" || data[i].ToString() == "80" || data[i].ToString() == "69"))
                                {
                                    resumeRecording = false;
                                    skipChar = true;
                                }

                                // resumeRecording is turned on after a replace ends while
                                // timestampWhenReplaceRecieved holds a timestamp. In that state
                                // each char edits the buffered line found for that timestamp
                                // through GetReplacementIndex instead of building a new line.
                                // Every char then ends at the continue at the bottom of this
                                // block; the control-sequence test above is what clears the flag.
                                if (resumeRecording)
                                {
                                    int index = -1;
                                    index = GetReplacementIndex(timestampWhenReplaceRecieved, true, false);

                                    // Inside live editing a byte 2 pauses edits and moves i
                                    // forward by the count from GetSkipCharCount, and a byte 3
                                    // resumes them. isRecordData carries that state from char to
                                    // char and across events.
                                    if (data[i].ToString() == "2")
                                    {
                                        _startLineRecording = false;
                                        isRecordData = false;
                                        i = i + GetSkipCharCount(i, indata);
                                    }
                                    else if (Convert.ToInt32(data[i]) == 3)
                                        isRecordData = true;

                                    if (isRecordData)
                                    {

                                        // An edit needs a matching line, an alphabet char and no
                                        // control sequence; a byte 253 takes the raw-byte branch
                                        // below instead. The bounds test also covers a line
                                        // removed since the index was found.
                                        if (index > -1 && index < lineBufferList.Count && isChar && !skipChar)
                                        {
                                            string text = lineBufferList[index].LineText;
                                            _isLiveLineReplace = true;
                                            #region Replace and Delete 
                                            // A byte 68 with non-alphabet chars on both sides acts
                                            // as a backspace on the buffered line and trims one
                                            // char, e.g. "hello" becomes "hell".
                                            if (data[i].ToString() == "68" && !isAlphabet(_previousChar) && !isAlphabet(indata[i + 1]))
                                            {
                                                //Backspace
                                                if (text.Length > 0)
                                                    text = text.Substring(0, text.Length - 1);

                                                lineBufferList[index].LineText = text;
                                                // When the last char is backspaced away the whole
                                                // line goes: RemoveBridgeLine is called, its
                                                // timestamps entry (matched on both timestamp and
                                                // LineId) is dropped, a delete call is made, and the
                                                // line is removed from lineBufferList and lData at
                                                // the same index. _previousChar is still updated
                                                // before the continue, so the next char's command
                                                // tests see this one.
                                                if (text.Length == 0)
                                                {
                                                    //Sent to socket
                                                    RemoveBridgeLine(lineBufferList[index]);

                                                    if (lineBufferList.Count > 0 && index < lineBufferList.Count)
                                                    {
                                                        int findIndex = timestamps.IndexOf(timestamps.Where(x => x.Timestamp == lineBufferList[index].TimeStamp && x.IndexNo == lineBufferList[index].LineId).FirstOrDefault());
                                                        if (findIndex != -1)
                                                            timestamps.RemoveAt(findIndex);

                                                        int removedLineId = lineBufferList[index].LineId;
                                                        SendDbCalls(new { type = "delete", meetId = _meetId, lineId = removedLineId });
                                                        lineBufferList.RemoveAt(index);
                                                        lData.RemoveAt(index);
                                                    }

                                                    _previousChar = indata[i];
                                                    if (i <= bytesArray.Length - 1)
                                                        _previousByte = bytesArray[i];
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                if (_skipFlagAfterReplaceEnd && isChar && _previousChar == '\u0003')
                                                    _skipFlagAfterReplaceEnd = false;

                                                if (!_skipFlagAfterReplaceEnd)
                                                {
                                                    text += indata[i].ToString();
                                                    // isAllowSymbol lets raw-byte chars into a live edit
                                                    // only after an ordinary char has been added; the
                                                    // end-replace command clears it again.
                                                    isAllowSymbol = true;
                                                }


                                                lineBufferList[index].LineText = text;
                                            }
                                            #endregion

                                            int lineId = lineBufferList[index].LineId;
                                            int idx = index;
                                            lData[index].timestamp = timestampWhenReplaceRecieved;
                                            lData[index].text = text;

                                            // The edit goes out as
                                            // lineReplace-{lineId}-{index}-{live
                                            // flag}-{meetId}-{timestamp}-{text}. Example: LineId 7
                                            // at index 3, timestamp 10:15:20 and text "hell" give
                                            // lineReplace-7-3-True-{meetId}-10:15:20-hell. lData
                                            // is updated first, so it stays in step with
                                            // lineBufferList.
                                            var breplace = $"lineReplace-{lineId}-{idx}-{_isLiveLineReplace}-{_meetId}-{timestampWhenReplaceRecieved}-{text}";

                                            SetReplaceLine(lineId, timestampWhenReplaceRecieved, text);
                                            // This 20 ms pause runs for every edited char and
                                            // holds up this handler each time.
                                            Thread.Sleep(20);
                                            // The second argument is _lineId, the next id to be
                                            // handed out, not the edited line's id, which is
                                            // already inside the message.
                                            SendToSocket(breplace, _lineId.ToString(), false, false);

                                            SendDbCalls(new { type = "replace", meetId = _meetId, lineId = lineId, timestamp = timestampWhenReplaceRecieved, text = text });
                                            _isLiveLineReplace = false;
                                        }
                                        else if (data[i] == 253)
                                        {
                                            if (isAllowSymbol)
                                            {
                                                string text = lineBufferList[index].LineText;
                                                if (i <= bytesArray.Length - 1)
                                                    text += Convert.ToChar(bytesArray[i]).ToString();
                                                lineBufferList[index].LineText = text;

                                                int lineId = lineBufferList[index].LineId;
                                                int idx = index;
                                                lData[index].timestamp = timestampWhenReplaceRecieved;
                                                lData[index].text = text;
                                                lData[index].timestamp = timestampWhenReplaceRecieved;
                                                lData[index].text = text;

                                                var breplace = $"lineReplace-{lineId}-{idx}-{_isLiveLineReplace}-{_meetId}-{timestampWhenReplaceRecieved}-{text}";

                                                SetReplaceLine(lineId, timestampWhenReplaceRecieved, text);
                                                Thread.Sleep(20);
                                                SendToSocket(breplace, _lineId.ToString(), false, false);

                                                SendDbCalls(new { type = "replace", meetId = _meetId, lineId = lineId, timestamp = timestampWhenReplaceRecieved, text = text });
                                                _isLiveLineReplace = false;
                                            }
                                        }
                                    }

                                    // In live editing every char ends at the continue below, so
                                    // none of the command handling further down runs until the
                                    // control-sequence test above turns resumeRecording off.
                                    _previousChar = indata[i];
                                    if (i <= bytesArray.Length - 1)
                                        _previousByte = bytesArray[i];
                                    continue;
                                }
                                else
                                {
                                    // Start line recording
                                    if (_startLineRecording)
                                    {
                                        if (isChar)
                                        {
                                            //Only Append first character of line as little capital letter
                                            if (skipChar && isAlphabet(_previousChar))
                                                _lineData.Append(indata[i].ToString());
                                            if (!skipChar && (_commandCode != "T" && _commandCode != "R"))
                                                _lineData.Append(indata[i].ToString());

                                            // isNewLine marks the first char of a line, so the
                                            // first send tells SendToSocket that a new line has
                                            // started; it is cleared right after that send.
                                            if (_lineData.ToString().Length == 1 && !isNewLine)
                                                isNewLine = true;
                                            // A line is sent only once a timestamp has been read
                                            // for it, no replace is being collected, and it holds
                                            // more than whitespace. The message is {previous
                                            // timestamp}-{same-timestamp flag}-{meetId}-{text},
                                            // e.g. 10:15:20-False-{meetId}-Good morning.
                                            if (_previousTimestamp != "" && !_startLineReplace && _currentTimestamp != "" && _lineData.ToString().Trim().Length > 0)
                                            {
                                                if (!isLineContainsChar) isLineContainsChar = true;
                                                string data1 = _previousTimestamp + "-" + _isNewLineWithSameTimestamp.ToString() + "-" + _meetId + "-" + _lineData.ToString();

                                                SetLiveStreamLine(_previousTimestamp, _lineData.ToString());
                                                SendToSocket(data1, _lineId.ToString(), isNewLine, false);

                                                if (isNewLine) isNewLine = false;
                                                if (_isNewLineWithSameTimestamp) _isNewLineWithSameTimestamp = false;
                                                // The first send after a replace clears the replace
                                                // bookkeeping through ResetReplaceFlag with an empty
                                                // timestamp.
                                                if (_currentLineReplacedTimestamp != "")
                                                {
                                                    ResetReplaceFlag("");
                                                }
                                            }
                                            // If the line so far contains _bridgeFilterString it
                                            // is wiped and recording stops, so that text never
                                            // becomes a stored line; recording restarts only when
                                            // a later control char turns it back on.
                                            if (_lineData.ToString().Contains(_bridgeFilterString))
                                            {
                                                _lineData.Clear();
                                                _startLineRecording = false;
                                            }
                                        }
                                        // A byte 253 while recording appends the raw byte instead
                                        // of the replacement char. Raw 146 is mapped to char 8217
                                        // (U+2019, the right single quotation mark), and any other
                                        // raw value becomes the char with that code. The line is
                                        // then sent again, but without the isNewLine flag.
                                        if (data[i] == 253)
                                        {
                                            if (i <= bytesArray.Length - 1 && bytesArray[i] == 146)
                                                _lineData.Append(Convert.ToChar(8217).ToString()); //fix for single quote
                                            else if (i <= bytesArray.Length - 1)
                                                _lineData.Append(Convert.ToChar(bytesArray[i]).ToString());

                                            string data1 = _previousTimestamp + "-" + _isNewLineWithSameTimestamp.ToString() + "-" + _meetId + "-" + _lineData.ToString();
                                            SetLiveStreamLine(_previousTimestamp, _lineData.ToString());
                                            if (_previousTimestamp != "" && !_startLineReplace && _currentTimestamp != "" && _lineData.ToString().Trim().Length > 0)
                                            {
                                                if (_isNewLineWithSameTimestamp) _isNewLineWithSameTimestamp = false;
                                                SendToSocket(data1, "", false, false);
                                            }

                                            _previousChar = indata[i];
                                            if (i <= bytesArray.Length - 1)
                                                _previousByte = bytesArray[i];
                                        }
                                        // A byte 2 ends the current line's text. Recording stops,
                                        // _endLineFlagCounter counts the line end if the line has
                                        // text (the 'T' check at the top reads it), and i is
                                        // advanced by the count GetSkipCharCount returns.
                                        if (data[i].ToString() == "2")
                                        {
                                            _startLineRecording = false;
                                            if (_lineData.Length > 0)
                                                _endLineFlagCounter++;
                                            i = i + GetSkipCharCount(i, indata);
                                        }
                                    }
                                }

                                //-------------------

                                //Start Replacing
                                if (_startLineReplace)
                                {
                                    // While a replace is being collected, every alphabet char is
                                    // also added to _replacementText.
                                    if (isAlphabet(indata[i]))
                                    {
                                        _replacementText += indata[i].ToString();
                                    }
                                }

                                //Start Paging
                                bool hasNext = i + 1 < indata.Length;
                                // Paging takes two chars. A byte 80 with non-alphabet chars on
                                // both sides sets _commandCode to P and is skipped; the value of
                                // the next char becomes _pageNo. Example: the values 80 then 12
                                // set page 12. That second char also goes on through the tests
                                // below.
                                if (data[i].ToString() == "80" && hasNext && !isAlphabet(indata[i + 1]) && !isAlphabet(_previousChar))
                                {
                                    _commandCode = "P";
                                    _previousChar = charData;
                                    _previousByte = byteData;
                                    continue;
                                }
                                else
                                {
                                    if (_commandCode == "P")
                                    {
                                        _pageNo = data[i];
                                        _commandCode = "";
                                    }
                                }
                                //------------------

                                //Start Newline
                                if (data[i].ToString() == "78" && hasNext && !isAlphabet(indata[i + 1]) && !isAlphabet(_previousChar))
                                {
                                    _commandCode = "N";
                                    _previousChar = charData;
                                    _previousByte = byteData;
                                    continue;
                                }
                                else
                                {
                                    if (_commandCode == "N")
                                    {
                                        _previousLineNo = _lineNo;
                                        _lineNo = data[i];
                                        _commandCode = "";
                                    }
                                }
                                //------------------

                                //Start Timestamp
                                if ((((data[i].ToString() == "84") && hasNext && !(isAlphabet(indata[i + 1]) && indata[i + 1] != ' '))) ||
                                    (!hasNext && data[i].ToString() == "84" && !isAlphabet(_previousChar)))
                                {
                                    // A timestamp marker right after an alphabet char is ordinary
                                    // text; continue skips it without updating _previousChar.
                                    if (isAlphabet(_previousChar))
                                        continue;

                                    // A new timestamp ends live editing of a replaced line.
                                    if (timestampWhenReplaceRecieved != "")
                                    {
                                        resumeRecording = false;
                                    }
                                    // When the marker is the chunk's last char, the hour is filled
                                    // in here as the current timestamp's hour plus one and counted
                                    // as the first field. Example: _currentTimestamp 10:59:40
                                    // gives 11, which is kept in _incrementedHour; any later
                                    // marker at a chunk end reuses 11, because nothing in this
                                    // handler clears _useIncrementedHour. An empty
                                    // _currentTimestamp splits into no parts, so no hour is added.
                                    if (!hasNext)
                                    {
                                        if (_currentTimestamp != null)
                                        {

                                            string[] ts = _currentTimestamp.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                                            if (_useIncrementedHour)
                                            {
                                                _timestamp += _incrementedHour;
                                                _timestampRecorded++;
                                            }
                                            if (ts.Length != 0 && !_useIncrementedHour)
                                            {
                                                _timestampRecorded++;
                                                int hour = short.Parse(ts[0]) + 1;
                                                _timestamp += hour.ToString();
                                                _useIncrementedHour = true;
                                                _incrementedHour = _timestamp;
                                            }
                                        }
                                    }

                                    // The marker itself is consumed; every following char is a
                                    // timestamp field under command T until three fields have been
                                    // read.
                                    _commandCode = "T";
                                    continue;
                                }
                                //---------------

                                //Start Replace
                                if (((data[i].ToString() == "82" && '\u0002'.Equals(_previousChar)) && hasNext && !isAlphabet(indata[i + 1]) && !isAlphabet(_previousChar)))
                                {
                                    if (_previousTimestamp != "" && _currentTimestamp != "")
                                    {
                                        timestampWhenReplaceRecieved = _currentTimestamp;
                                    }

                                    isReplacementDataCollecting = true;

                                    _commandCode = "R";


                                    _startLineReplace = true;
                                    var obj = new { updateType = "updateLines", isLineContainsChar = this.IsBridgeStreaming, data = this.QuavaRioUILine, meetId = this.LocalSessionId.ToString() };
                                    SendUpdatedObject(obj);
                                    Console.WriteLine("Replace Command received");
                                    ResetReplaceFlag(timestampWhenReplaceRecieved);
                                    // Replacement lines left over from an earlier replace are
                                    // dropped before collecting starts.
                                    if (replaceBufferList.Count > 0)
                                    {
                                        replaceBufferList.Clear();
                                    }
                                    // The line being typed when the replace began is committed
                                    // first as an ordinary line. It gets the next LineId, is added
                                    // to lineBufferList and passed to AddToList, pushed to the
                                    // database and indexed in timestamps. A line containing
                                    // _bridgeFilterString, or made of FilterCharacters[1] alone,
                                    // goes to RemoveBridgeLine instead. Either way, the typed text
                                    // and _previousTimestamp are cleared afterwards.
                                    if (_previousTimestamp != "" && _lineData.ToString().Trim().Length != 0)
                                    {
                                        LineBuffer replaceObj = new LineBuffer();
                                        replaceObj.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _previousLineNo);

                                        if (!replaceObj.LineText.Contains(_bridgeFilterString))
                                        {
                                            if (replaceObj.LineText.Contains(FilterCharacters[1]) && replaceObj.LineText.Length == 1)
                                                RemoveBridgeLine(replaceObj);
                                            else
                                            {
                                                replaceObj.LineId = _lineId;
                                                _lineId++;
                                                lineBufferList.Add(replaceObj);
                                                AddToList(replaceObj, -1);

                                                SendDbCalls(new { type = "push", meetId = _meetId, text = replaceObj.LineText, timestamp = replaceObj.TimeStamp, lineId = replaceObj.LineId });

                                                timestamps.Add(new RenderedTimestamps { Timestamp = replaceObj.TimeStamp, IndexNo = replaceObj.LineId });
                                            }
                                        }
                                        else
                                            RemoveBridgeLine(replaceObj);

                                        _previousTimestamp = "";
                                        _lineData.Clear();


                                    }
                                    // The two-second pause holds up this handler before the rest
                                    // of the chunk is set aside.
                                    Thread.Sleep(2000);

                                    // Everything after the replace command is saved as chars and
                                    // bytes, and the loop stops. The range timestamps are
                                    // therefore decoded from the start of the next event, with
                                    // _commandCode already R. The byte copy starts at i + 1 in
                                    // bytesArray, the same index as in indata.
                                    _commandCodesData = indata.Substring(i + 1);
                                    for (int j = i + 1; j < bytesArray.Length; j++)
                                        _commandCodesByte.Add(bytesArray[j]);
                                    break;
                                }
                                //--------------

                                //Start End Replace
                                if (((data[i].ToString() == "69" && hasNext && !isAlphabet(indata[i + 1])) && !isAlphabet(_previousChar)))
                                {
                                    _commandCode = "E";
                                    _skipFlagAfterReplaceEnd = true;
                                    _startLineReplace = false;
                                    isAllowSymbol = false;
                                    isReplacementDataCollecting = false;
                                    // The unfinished line is stored under _lineNo, whereas
                                    // committed lines use _previousLineNo; blank or filtered text
                                    // is left out. RemoveUnWantedReplaceLines then runs on the
                                    // collected list before it is applied.
                                    if (_previousTimestamp != "" && _lineData.Length != 0)
                                    {
                                        LineBuffer replaceObj = new LineBuffer();

                                        replaceObj.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _lineNo);
                                        if (_lineData.ToString().Trim().Length > 0 && !_lineData.ToString().Contains(_bridgeFilterString))
                                            replaceBufferList.Add(replaceObj);
                                        _previousTimestamp = "";
                                        RemoveUnWantedReplaceLines();
                                        _lineData.Clear();
                                        _bridgeFirstLineFlag = true;
                                    }

                                    #region Replace Process
                                    if (replaceBufferList != null && replaceBufferList.Count > 0)
                                    {
                                        //Set Last Replace Timestamp
                                        _currentLineReplacedTimestamp = _replaceStartTimestamp;

                                        int startIndex = -1;

                                        // The start index comes from the start timestamp and the
                                        // end index from the end timestamp, both through
                                        // GetReplacementIndex; either stays -1 when no buffered
                                        // line matches.
                                        startIndex = GetReplacementIndex(_replaceStartTimestamp, true, true);
                                        int endIndex = -1;
                                        endIndex = GetReplacementIndex(_replaceEndTimestamp, false, false);

                                        bool isLineAdded = false;

                                        //Dummy check for start line index find
                                        if (startIndex == -1)
                                        {
                                            // Fallback for the start: the latest timestamps entry
                                            // with that timestamp gives a LineId, which is then
                                            // looked up in lineBufferList. Without such an entry
                                            // FindIndexToReplaceOrInsert chooses the index.
                                            // IndexOf on a FirstOrDefault result gives -1 when no
                                            // line has that id.
                                            RenderedTimestamps sInd = timestamps.Where(x => x.Timestamp == _replaceStartTimestamp).LastOrDefault();
                                            if (sInd != null)
                                            {
                                                startIndex = lineBufferList.IndexOf(lineBufferList.Where(x => x.LineId == sInd.IndexNo).FirstOrDefault());
                                            }
                                            else
                                            {
                                                startIndex = FindIndexToReplaceOrInsert();
                                            }
                                        }

                                        // A start index that was found is passed through
                                        // CheckSameTimestampInFirstReplacementLine, and its result
                                        // is used from here on.
                                        if (startIndex != -1) startIndex = CheckSameTimestampInFirstReplacementLine(startIndex);

                                        // If the old range holds more lines than the replacement,
                                        // the extra old lines are planned for deletion. Example:
                                        // start 4, end 10 and three replacement lines give
                                        // lineCountAfterReplace 6 and deleteLineCount 3, with
                                        // replaceEndIndex 10; the delete step further down then
                                        // removes indexes 9, 8 and 7.
                                        if (startIndex != -1 && endIndex != -1)
                                        {
                                            if (_replaceStartTimestamp != string.Empty && _replaceEndTimestamp != string.Empty)
                                            {
                                                int lineCountAfterReplace = endIndex - startIndex;
                                                if (replaceBufferList.Count < lineCountAfterReplace)
                                                {
                                                    replaceEndIndex = endIndex;
                                                    deleteInBetweenLine = true;
                                                    deleteLineCount = lineCountAfterReplace - replaceBufferList.Count;
                                                }
                                            }
                                        }
                                        // With replace_But_Add set and still no start line, the
                                        // whole replacement goes to ReplaceAddNewLine and the
                                        // per-line loop is skipped.
                                        if (replace_But_Add && startIndex == -1)
                                        {
                                            ReplaceAddNewLine();
                                            replace_But_Add = false;
                                            isLineAdded = true;
                                        }
                                        else
                                        {
                                            replace_But_Add = false;

                                            //re calculate start index
                                            if (startIndex == -1 && _replaceStartTimestamp != "")
                                            {
                                                if (replaceBufferList != null && replaceBufferList.Count > 0)
                                                {
                                                    for (int itStartTS = 0; itStartTS < replaceBufferList.Count; itStartTS++)
                                                    {
                                                        string findTimestamp = replaceBufferList[itStartTS].TimeStamp;
                                                        int timestampIndex = lineBufferList.IndexOf(lineBufferList.Where(p => p.TimeStamp == findTimestamp).FirstOrDefault());
                                                        if (timestampIndex > startIndex)
                                                        {
                                                            startIndex = GetReplacementIndex(findTimestamp, true, true);
                                                            startIndex = timestampIndex - itStartTS;
                                                            _replaceStartTimestamp = findTimestamp;
                                                            break;
                                                        }
                                                    }
                                                }
                                                // Last resort for the start index:
                                                // GetIndexByUsingTicks with the start timestamp. The
                                                // delete plan is then worked out again with whatever
                                                // start was found.
                                                if (startIndex == -1)
                                                {
                                                    startIndex = GetIndexByUsingTicks(_replaceStartTimestamp);
                                                }

                                                if (startIndex != -1 && endIndex != -1)
                                                {
                                                    if (_replaceStartTimestamp != string.Empty && _replaceEndTimestamp != string.Empty)
                                                    {
                                                        int lineCountAfterReplace = endIndex - startIndex;
                                                        if (replaceBufferList.Count < lineCountAfterReplace)
                                                        {
                                                            replaceEndIndex = endIndex;
                                                            deleteInBetweenLine = true;
                                                            deleteLineCount = lineCountAfterReplace - replaceBufferList.Count;
                                                            log.Info($"DeleteLineCount (1271) : {deleteLineCount.ToString()}");
                                                        }
                                                    }
                                                }
                                            }

                                            // A missing end index is searched from the last
                                            // replacement line backwards. The first timestamp
                                            // found past both current indexes sets the end, moved
                                            // forward by that line's position. Example: the third
                                            // replacement line (itEndTS 2) found at index 9 gives
                                            // endIndex 11.
                                            if (endIndex == -1 && _replaceEndTimestamp != "")
                                            {
                                                //Dummy check for end line index find
                                                if (replaceBufferList != null && replaceBufferList.Count > 0)
                                                {
                                                    for (int itEndTS = replaceBufferList.Count - 1; itEndTS >= 0; itEndTS--)
                                                    {
                                                        string findTimestamp = replaceBufferList[itEndTS].TimeStamp;
                                                        int timestampIndex = lineBufferList.IndexOf(lineBufferList.Where(p => p.TimeStamp == findTimestamp).FirstOrDefault());
                                                        if (timestampIndex > endIndex && timestampIndex > startIndex)
                                                        {
                                                            endIndex = GetReplacementIndex(findTimestamp, false, false);
                                                            endIndex = timestampIndex + itEndTS;
                                                            _replaceEndTimestamp = findTimestamp;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }


                                            // Replacement line x is applied in order. With a start
                                            // index, the line at startIndex is overwritten and
                                            // startIndex moves on; once past the end of
                                            // lineBufferList, lines are appended instead. With no
                                            // start index at all, every replacement line is
                                            // appended as a new line.
                                            for (int x = 0; x < replaceBufferList.Count; x++)
                                            {
                                                if (startIndex > -1)
                                                {
                                                    // Only the first replacement line records whether
                                                    // the range boundaries moved, in
                                                    // _replacedStartTimestamp and _replacedEndTimestamp.
                                                    if (x == 0)
                                                    {
                                                        if (lineBufferList[startIndex].TimeStamp != replaceBufferList[x].TimeStamp)
                                                        {
                                                            _replacedStartTimestamp = replaceBufferList[x].TimeStamp;
                                                        }

                                                        if (endIndex > -1 && endIndex < lineBufferList.Count && lineBufferList[endIndex].TimeStamp != replaceBufferList[replaceBufferList.Count - 1].TimeStamp)
                                                        {
                                                            _replacedEndTimestamp = replaceBufferList[replaceBufferList.Count - 1].TimeStamp;
                                                        }
                                                    }

                                                    #region If Already send , send updated replaced line
                                                    // A queued message in yetToSend that mentions the
                                                    // target line's timestamp is rewritten as
                                                    // {timestamp}-{meetId}-{text} from the replacement,
                                                    // so the queued copy no longer carries the old text.
                                                    if (yetToSend.Count > 0)
                                                    {
                                                        int foundInd = yetToSend.FindIndex((str) => str.Contains(lineBufferList[startIndex].TimeStamp));
                                                        if (foundInd > -1)
                                                        {
                                                            yetToSend[foundInd] = replaceBufferList[x].TimeStamp + "-" + _meetId + "-" + replaceBufferList[x].LineText;
                                                        }
                                                    }
                                                    #endregion

                                                    if (startIndex < lineBufferList.Count)
                                                    {
                                                        #region Insert Inbetween Check

                                                        // Each overwrite runs in its own try. A failure for
                                                        // one line is logged and startIndex still moves on,
                                                        // so the remaining replacement lines land one
                                                        // position further on.
                                                        try
                                                        {

                                                            //Add Inbetween Line
                                                            if (startIndex != -1) isLineInsertInBetween = CheckLineInsertInBetween(startIndex, x);
                                                            if (isLineInsertInBetween)
                                                            {
                                                                bool isNoDuplicationFound = !lineBufferList[startIndex].LineText.Equals(replaceBufferList[x].LineText);

                                                                //Go to next index if no duplication found
                                                                if (isNoDuplicationFound)
                                                                {
                                                                    InsertInBetweenLine(startIndex, x);
                                                                    //Go to next line
                                                                    if (!isLineInsertInBetween)
                                                                    {
                                                                        startIndex++;
                                                                        continue;
                                                                    }
                                                                }

                                                                isLineInsertInBetween = false;
                                                            }
                                                            #endregion

                                                            #region Check and delete difference between the lines
                                                            // On the last replacement line, with no end
                                                            // timestamp and no deletion planned: if lines remain
                                                            // after startIndex and more timestamps were seen
                                                            // during the replace (repBufLineCount) than lines
                                                            // were collected, replaceEndIndex moves to the end
                                                            // of the list and the counter restarts. The deletion
                                                            // flag itself is not changed here.
                                                            if (x == replaceBufferList.Count - 1 && _replaceEndTimestamp == "" && !deleteInBetweenLine)
                                                            {
                                                                if (lineBufferList.Count - 1 > startIndex)
                                                                {
                                                                    if (repBufLineCount > replaceBufferList.Count)
                                                                    {
                                                                        repBufLineCount = 0;
                                                                        replaceEndIndex = lineBufferList.Count;
                                                                        log.Info($"DeleteLineCount (1386) : {deleteLineCount.ToString()}");
                                                                    }
                                                                }
                                                            }
                                                            #endregion


                                                            #region Check new line with same time stamp
                                                            // If the line being replaced sits at minute 00 and
                                                            // the replacement's minute is above 10, the
                                                            // replacement takes minute 00. Example: old 11:00:05
                                                            // and new 11:12:30 give 11:00:30. The old timestamp
                                                            // needs two parts and the new one three, otherwise
                                                            // the parse or index throws into the catch below.
                                                            string[] arrTime = lineBufferList[startIndex].TimeStamp.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                                            string[] arrTimeUpdate = replaceBufferList[x].TimeStamp.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                                            if (short.Parse(arrTime[1]) == 0 && short.Parse(arrTimeUpdate[1]) > 10)
                                                            {
                                                                replaceBufferList[x].TimeStamp = arrTimeUpdate[0] + ":00:" + arrTimeUpdate[2];
                                                            }
                                                            #endregion

                                                            #region Change 8AM to 7AM then If Text changed 7AM back to 8AM.
                                                            // When the last line is replaced by exactly one line
                                                            // with the same page, line number and timestamp, and
                                                            // GetIsDifferentData reports a difference, a copy of
                                                            // the old line is taken first. After the overwrite,
                                                            // that copy is sent and appended as a new line with
                                                            // a fresh LineId, so the old text follows the
                                                            // replaced one.
                                                            LineBuffer lineInfo = null;
                                                            if (startIndex == lineBufferList.Count - 1 && replaceBufferList.Count == 1)
                                                            {
                                                                if (
                                                                    lineBufferList[startIndex].PageNumber == replaceBufferList[0].PageNumber &&
                                                                        lineBufferList[startIndex].LineNumber == replaceBufferList[0].LineNumber
                                                                    )
                                                                {
                                                                    if (lineBufferList[startIndex].TimeStamp == replaceBufferList[0].TimeStamp && GetIsDifferentData(startIndex, 0))
                                                                    {
                                                                        lineInfo = new LineBuffer()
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
                                                            }
                                                            #endregion

                                                            // A changed timestamp gets a new timestamps entry
                                                            // pointing at the same LineId. The old entry is not
                                                            // removed here, so later lookups can find the line
                                                            // under either timestamp.
                                                            if (lineBufferList[startIndex].TimeStamp != replaceBufferList[x].TimeStamp)
                                                            {
                                                                timestamps.Add(new RenderedTimestamps { Timestamp = replaceBufferList[x].TimeStamp, IndexNo = lineBufferList[startIndex].LineId });
                                                            }

                                                            lineBufferList[startIndex].TimeStamp = replaceBufferList[x].TimeStamp;
                                                            lineBufferList[startIndex].LineText = replaceBufferList[x].LineText;

                                                            // Overwriting the last line makes it the live line:
                                                            // later typing edits it through
                                                            // timestampWhenReplaceRecieved, and this message is
                                                            // marked live.
                                                            if (startIndex == lineBufferList.Count - 1)
                                                                timestampWhenReplaceRecieved = replaceBufferList[x].TimeStamp;

                                                            if (startIndex == lineBufferList.Count - 1) _isLiveLineReplace = true;

                                                            int lineId = lineBufferList[startIndex].LineId;
                                                            int idx = startIndex;

                                                            lData[startIndex].timestamp = lineBufferList[startIndex].TimeStamp;
                                                            lData[startIndex].text = lineBufferList[startIndex].LineText;

                                                            // breplace already holds the live flag, so clearing
                                                            // _isLiveLineReplace just below does not change what
                                                            // is sent.
                                                            var breplace = $"lineReplace-{lineId}-{idx}-{_isLiveLineReplace}-{_meetId}-{lineBufferList[startIndex].TimeStamp}-{lineBufferList[startIndex].LineText}";

                                                            SetReplaceLine(lineId, lineBufferList[startIndex].TimeStamp, lineBufferList[startIndex].LineText);


                                                            if (_isLiveLineReplace) _isLiveLineReplace = false;

                                                            Thread.Sleep(20);
                                                            SendToSocket(breplace, _lineId.ToString(), false, false);

                                                            SendDbCalls(new { type = "replace", meetId = _meetId, lineId = lineId, timestamp = lineBufferList[startIndex].TimeStamp, text = lineBufferList[startIndex].LineText });


                                                            if (lineInfo != null)
                                                            {
                                                                // Both the replaced line and the copy get IsReplaced
                                                                // false and Index -1. The copy is sent with the
                                                                // same-timestamp flag after a one-second pause, then
                                                                // stored as a new line, pushed, indexed in
                                                                // timestamps, and becomes the live-edit target.
                                                                lineBufferList[startIndex].IsReplaced = false;
                                                                lineBufferList[startIndex].Index = -1;
                                                                lineInfo.IsReplaced = false;
                                                                lineInfo.Index = -1;

                                                                _isNewLineWithSameTimestamp = true;


                                                                string dataWS1 = lineInfo.TimeStamp + "-" + _isNewLineWithSameTimestamp.ToString() + "-" + _meetId + "-" + lineInfo.LineText;
                                                                SetLiveStreamLine(lineInfo.TimeStamp, lineInfo.LineText);
                                                                Thread.Sleep(1000);
                                                                SendToSocket(dataWS1, "", false, false);

                                                                _isNewLineWithSameTimestamp = false;

                                                                lineInfo.LineId = _lineId;
                                                                _lineId++;
                                                                lineBufferList.Add(lineInfo);
                                                                AddToList(lineInfo, -1);
                                                                SendDbCalls(new { type = "push", meetId = _meetId, text = lineInfo.LineText, timestamp = lineInfo.TimeStamp, lineId = lineInfo.LineId });

                                                                timestamps.Add(new RenderedTimestamps { Timestamp = lineInfo.TimeStamp, IndexNo = lineInfo.LineId });

                                                                timestampWhenReplaceRecieved = lineInfo.TimeStamp;

                                                            }
                                                            startIndex++;
                                                            isLineAdded = true;
                                                        }
                                                        catch (Exception)
                                                        {
                                                            log.Info($"Error Occurred (1513) startIndex{startIndex}" + $"  lineBufferList.Count {lineBufferList.Count}");
                                                            startIndex++;
                                                        }
                                                    }
                                                    else // add new line
                                                    {
                                                        // A replacement line past the end of lineBufferList
                                                        // is sent as a new line that shares a timestamp,
                                                        // after a five-second pause, with true as the last
                                                        // SendToSocket argument. It is then stored as a new
                                                        // line unless it is FilterCharacters[1] alone; the
                                                        // send happens before that test.
                                                        _isNewLineWithSameTimestamp = true;
                                                        var data1 = replaceBufferList[x].TimeStamp + "-" + _isNewLineWithSameTimestamp.ToString() + "-" + _meetId + "-" + replaceBufferList[x].LineText;
                                                        SetLiveStreamLine(replaceBufferList[x].TimeStamp, replaceBufferList[x].LineText);
                                                        Thread.Sleep(5000);
                                                        SendToSocket(data1, "", false, true);
                                                        startIndex++;
                                                        isLineAdded = true;

                                                        if (_isNewLineWithSameTimestamp) _isNewLineWithSameTimestamp = false;
                                                        
                                                        LineBuffer newLine = new LineBuffer();
                                                        newLine.SetLineBuffer(replaceBufferList[x].TimeStamp, replaceBufferList[x].LineText, replaceBufferList[x].PageNumber, replaceBufferList[x].LineNumber);
                                                        if (newLine.LineText.Contains(FilterCharacters[1]) && newLine.LineText.Length == 1)
                                                            RemoveBridgeLine(newLine);
                                                        else
                                                        {
                                                            newLine.LineId = _lineId;
                                                            _lineId++;
                                                            lineBufferList.Add(newLine);
                                                            AddToList(newLine, -1);
                                                            SendDbCalls(new { type = "push", meetId = _meetId, text = newLine.LineText, timestamp = newLine.TimeStamp, lineId = newLine.LineId });
                                                            timestamps.Add(new RenderedTimestamps { Timestamp = newLine.TimeStamp, IndexNo = newLine.LineId });

                                                            timestampWhenReplaceRecieved = replaceBufferList[x].TimeStamp;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // With no start line at all, each replacement line
                                                    // is appended as new. It is marked as sharing a
                                                    // timestamp only when its timestamp equals that of
                                                    // the replacement line before it; the first keeps
                                                    // whatever value the flag already held.
                                                    if (x > 0) _isNewLineWithSameTimestamp = replaceBufferList[x - 1].TimeStamp == replaceBufferList[x].TimeStamp;
                                                    var data1 = replaceBufferList[x].TimeStamp + "-" + _isNewLineWithSameTimestamp.ToString() + "-" + _meetId + "-" + replaceBufferList[x].LineText;
                                                    SetLiveStreamLine(replaceBufferList[x].TimeStamp, replaceBufferList[x].LineText);
                                                    Thread.Sleep(5000);
                                                    SendToSocket(data1, "", false, true);
                                                    isLineAdded = true;

                                                    if (_isNewLineWithSameTimestamp) _isNewLineWithSameTimestamp = false;

                                                    LineBuffer newLine = new LineBuffer();
                                                    newLine.SetLineBuffer(replaceBufferList[x].TimeStamp, replaceBufferList[x].LineText, replaceBufferList[x].PageNumber, replaceBufferList[x].LineNumber);
                                                    if (newLine.LineText.Contains(FilterCharacters[1]) && newLine.LineText.Length == 1)
                                                        RemoveBridgeLine(newLine);
                                                    else
                                                    {
                                                        newLine.LineId = _lineId;
                                                        _lineId++;
                                                        lineBufferList.Add(newLine);
                                                        AddToList(newLine, -1);
                                                        SendDbCalls(new { type = "push", meetId = _meetId, text = newLine.LineText, timestamp = newLine.TimeStamp, lineId = newLine.LineId });
                                                        timestamps.Add(new RenderedTimestamps { Timestamp = newLine.TimeStamp, IndexNo = newLine.LineId });

                                                        timestampWhenReplaceRecieved = replaceBufferList[x].TimeStamp;
                                                    }
                                                }
                                            }
                                        }

                                        // The collected list is cleared only when at least one
                                        // line was written or added; otherwise it is kept.
                                        if (isLineAdded)
                                        {
                                            replaceLineTSCount = 0;
                                            replaceBufferList.Clear();
                                        }
                                    }
                                    #endregion


                                    // With a live-edit target set, typing after the end-replace
                                    // edits that line directly through the resumeRecording block.
                                    if (timestampWhenReplaceRecieved != "")
                                    {
                                        resumeRecording = true;
                                    }

                                    // Planned deletions remove deleteLineCount lines, walking back
                                    // from replaceEndIndex - 1. For each line: a local session
                                    // deletes its copy, the index is recorded, clients get a
                                    // deleteBetweenLine event with {meetId}@{index}@{lineId} after
                                    // a one-second pause, the timestamps entry is dropped, a
                                    // delete call is made, and the line leaves lineBufferList and
                                    // lData.
                                    if (deleteInBetweenLine)
                                    {
                                        Thread.Sleep(25);
                                        int deleteIndex = replaceEndIndex - 1;
                                        if (deleteIndex != -1)
                                        {
                                            for (int i1 = 0; i1 < deleteLineCount; i1++)
                                            {
                                                if (deleteIndex != -1)
                                                {
                                                    int dIndex = deleteIndex;
                                                    int lineId = lineBufferList[deleteIndex].LineId;

                                                    if(isLocalSession)
                                                    {
                                                        DeleteLocalSessionLine(deleteIndex);
                                                    }
                                                    
                                                    deletedLineIndexes.Add(deleteIndex);
                                                    string linedetails = _meetId + "@" + dIndex.ToString() + "@" + lineId.ToString();
                                                    Thread.Sleep(1000);
                                                    if (socket != null && _clientSocketConnected)
                                                        socket.Emit("deleteBetweenLine", linedetails);

                                                    isLineDeleted = true;
                                                    //Set total lines in delete
                                                    totalLinesDeletedCount++;

                                                    if (lineBufferList.Count > 0 && deleteIndex < lineBufferList.Count)
                                                    {
                                                        int findIndex = timestamps.IndexOf(timestamps.Where(x => x.Timestamp == lineBufferList[deleteIndex].TimeStamp && x.IndexNo == lineBufferList[deleteIndex].LineId).FirstOrDefault());
                                                        if (findIndex != -1)
                                                            timestamps.RemoveAt(findIndex);

                                                        SendDbCalls(new { type = "delete", meetId = _meetId, lineId = lineId });
                                                        lineBufferList.RemoveAt(deleteIndex);
                                                        lData.RemoveAt(deleteIndex);

                                                        // Removing the line that was last moves the
                                                        // live-edit target to the new last line, after a
                                                        // two-second pause.
                                                        if (deleteIndex == lineBufferList.Count)
                                                        {
                                                            Thread.Sleep(2000);

                                                            timestampWhenReplaceRecieved = lineBufferList[lineBufferList.Count - 1].TimeStamp;
                                                        }
                                                    }
                                                    // Walking downwards means each removal leaves the
                                                    // lower indexes still to be deleted unshifted; once
                                                    // deleteIndex reaches -1 the remaining passes do
                                                    // nothing.
                                                    deleteIndex--;
                                                }
                                            }
                                        }
                                        // The deletion plan is reset whether or not every planned
                                        // line was found.
                                        deleteInBetweenLine = false;
                                        deleteLineCount = 0;
                                        log.Info($"RR : DeleteLineCount Reset (1649)");
                                        replaceEndIndex = -1;
                                    }

                                    // Both range timestamps are cleared so the next replace builds
                                    // them from empty; the R handler decides between start and end
                                    // by counting the colons in them.
                                    _replaceEndTimestamp = "";
                                    _replaceStartTimestamp = "";

                                    _previousChar = indata[i];
                                    if (i <= bytesArray.Length - 1)
                                        _previousByte = bytesArray[i];
                                    continue;
                                }
                                //---------------

                                //Start Delete
                                if ((((data[i].ToString() == "68" && '\u0002'.Equals(_previousChar)))))
                                {
                                    if (!isAlphabet(_previousChar))
                                    {

                                        if (!(isAlphabet(indata[i + 1]) || isAlphabet(indata[i + 1])) || !isAlphabet(indata[i + 1]))
                                        {
                                            _commandCode = "D";
                                        }
                                        else
                                        {
                                            _startLineRecording = true;
                                        }
                                    }
                                }

                                //Start Process Recorded Chars

                                if (_commandCode == "T")
                                {
                                    // isLineContainsChar gates the delete message further down. It
                                    // is cleared at every timestamp field and set again when a
                                    // line is first sent.
                                    isLineContainsChar = false;
                                    if (_lineData.ToString().Trim().Length != 0) _isNewLineWithSameTimestamp = false;
                                    if (_skipFlagAfterReplaceEnd) _skipFlagAfterReplaceEnd = false;
                                    if (_timestamp == "")
                                    {
                                        //Not-Unicode Character Stream has 1 Extra byte when comparing unicode get rectify that issue
                                        _timestampRecorded++;
                                        _timestamp += data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();
                                    }
                                    else
                                    {
                                        _timestampRecorded++;
                                        string minute = data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();

                                        // At the minute field the new time is compared with the
                                        // previous timestamp, or with the last buffered line's
                                        // timestamp when there is no previous one, and some minute
                                        // jumps are written as 00.
                                        if (_timestampRecorded == 2 && lineBufferList.Count > 0)
                                        {
                                            char[] splitter = new char[] { ':' };
                                            string previousTs = _previousTimestamp;
                                            if (previousTs == string.Empty)
                                                previousTs = lineBufferList[lineBufferList.Count - 1].TimeStamp;
                                            string[] arr = previousTs.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                                            if (arr.Length == 3)
                                            {
                                                int currentHour = short.Parse(_timestamp);
                                                int currentMinute = short.Parse(minute);

                                                int previousHour = short.Parse(arr[0]);
                                                int previousMinute = short.Parse(arr[1]);
                                                //If Current Timestamp less than not happens

                                                if (currentHour > previousHour && previousMinute == 59 && (currentMinute - previousMinute) < 0)
                                                {
                                                    _useUpdatedMinute = true;
                                                    _previousMinute = minute;
                                                    minute = "00";
                                                }
                                                //If Same Hour , Check minute difference is greater than or euqal 15 minute
                                                if (currentHour == previousHour && (previousMinute == 0 && currentMinute > 15))
                                                {
                                                    _useUpdatedMinute = true;
                                                    _previousMinute = minute;
                                                }
                                            }

                                            //Checking for updated
                                            if (_useUpdatedMinute && short.Parse(minute) == short.Parse(_previousMinute))
                                            {
                                                minute = "00";
                                            }

                                            if (_useUpdatedMinute && minute != "00")
                                            {
                                                _useUpdatedMinute = false;
                                            }
                                        }

                                        // A value of 100 or more gives three digits and only the
                                        // first two are kept, e.g. 123 becomes 12.
                                        if (minute.Length > 2)
                                        {
                                            minute = minute.Substring(0, 2);
                                        }
                                        _timestamp = _timestamp + ":" + minute;
                                    }

                                    // With the third field read, the timestamp counters used
                                    // during a replace are raised, and this timestamp becomes
                                    // _currentTimestamp.
                                    if (_timestampRecorded == 3)
                                    {
                                        if (_startLineReplace) repBufLineCount++;
                                        if (isReplacementDataCollecting) replaceLineTSCount++;
                                        _currentTimestamp = _timestamp;

                                        // Reaching the live-edit target's timestamp again outside
                                        // a replace ends live editing and marks the next line as
                                        // sharing that timestamp.
                                        if (timestampWhenReplaceRecieved != "" && !_startLineReplace && timestampWhenReplaceRecieved == _currentTimestamp)
                                        {
                                            timestampWhenReplaceRecieved = "";
                                            _isNewLineWithSameTimestamp = true;
                                        }
                                        else
                                        {
                                            //Same Timestamp line adding
                                            if (_previousTimestamp == _currentTimestamp && _lineData.ToString().Trim().Length != 0 && !_startLineReplace)
                                            {
                                                if (_lineData.ToString().Trim().Length == 1 && Characters.Contains(charData))
                                                    _lineData.Clear();
                                                if (_lineData.ToString().Trim().Length != 0)
                                                {
                                                    LineBuffer lineBuffer = new LineBuffer();
                                                    lineBuffer.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _previousLineNo);
                                                    if (!lineBuffer.LineText.Contains(_bridgeFilterString))
                                                    {
                                                        if (lineBuffer.LineText.Contains(FilterCharacters[1]) && lineBuffer.LineText.Length == 1)
                                                            RemoveBridgeLine(lineBuffer);
                                                        else
                                                        {
                                                            lineBuffer.LineId = _lineId;
                                                            _lineId++;
                                                            lineBufferList.Add(lineBuffer);
                                                            AddToList(lineBuffer, -1);
                                                            SendDbCalls(new { type = "push", meetId = _meetId, text = lineBuffer.LineText, timestamp = lineBuffer.TimeStamp, lineId = lineBuffer.LineId });
                                                            timestamps.Add(new RenderedTimestamps { Timestamp = lineBuffer.TimeStamp, IndexNo = lineBuffer.LineId });

                                                        }
                                                    }
                                                    else
                                                        RemoveBridgeLine(lineBuffer);

                                                    _isNewLineWithSameTimestamp = true;
                                                    _lineData.Clear();
                                                }
                                            }
                                        }

                                        // Outside a replace, any live-edit target is dropped once
                                        // a full timestamp has been read.
                                        if (!_startLineReplace && timestampWhenReplaceRecieved != "")
                                            timestampWhenReplaceRecieved = "";

                                        _bridgeFirstLineFlag = false;
                                    }



                                    // Pending text is committed under _previousTimestamp when that
                                    // differs from _currentTimestamp; a line's text ends when the
                                    // next line's timestamp arrives. During a replace the line
                                    // goes to replaceBufferList instead. The same-timestamp case
                                    // only collects text during a replace.
                                    if (_lineData.Length != 0)
                                    {
                                        if (_previousTimestamp != _currentTimestamp)
                                        {
                                            LineBuffer lineBuffer = new LineBuffer();

                                            // The literal text TO*E KEPBS is replaced with tokens
                                            // before the line is stored.
                                            if (_lineData.ToString().Contains("TO*E KEPBS"))
                                            {
                                                _lineData.Replace("TO*E KEPBS", "tokens");
                                            }
                                            lineBuffer.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _previousLineNo);
                                            if (!_startLineReplace && _previousTimestamp != "")
                                            {
                                                if (!_startLineReplace && _previousTimestamp != "" && _lineData.ToString().Trim().Length != 0)
                                                {
                                                    if (!lineBuffer.LineText.Contains(_bridgeFilterString))
                                                    {
                                                        if (lineBuffer.LineText.Contains(FilterCharacters[1]) && lineBuffer.LineText.Length == 1)
                                                            RemoveBridgeLine(lineBuffer);
                                                        else
                                                        {
                                                            lineBuffer.LineId = _lineId;
                                                            _lineId++;
                                                            lineBufferList.Add(lineBuffer);
                                                            AddToList(lineBuffer, -1);
                                                            SendDbCalls(new { type = "push", meetId = _meetId, text = lineBuffer.LineText, timestamp = lineBuffer.TimeStamp, lineId = lineBuffer.LineId });
                                                            timestamps.Add(new RenderedTimestamps { Timestamp = lineBuffer.TimeStamp, IndexNo = lineBuffer.LineId });
                                                        }
                                                    }
                                                    else
                                                        RemoveBridgeLine(lineBuffer);
                                                }
                                            }
                                            if (_startLineReplace && _previousTimestamp != "")
                                            {
                                                if (lineBuffer.LineText.Trim().Length > 0 && !_lineData.ToString().Contains(_bridgeFilterString))
                                                    replaceBufferList.Add(lineBuffer);
                                            }
                                            _lineData.Clear();
                                        }
                                        else
                                        {
                                            if (_startLineReplace && _previousTimestamp != "")
                                            {
                                                LineBuffer replaceObj = new LineBuffer();
                                                replaceObj.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _previousLineNo);
                                                if (replaceObj.LineText.Trim().Length > 0 && !_lineData.ToString().Contains(_bridgeFilterString))
                                                {
                                                    replaceBufferList.Add(replaceObj);
                                                    _lineData.Clear();
                                                }
                                            }
                                        }
                                        // Text typed before any timestamp has been read is thrown
                                        // away.
                                        if (_previousTimestamp == "")
                                        {
                                            _lineData.Clear();
                                        }
                                    }

                                    // After the third field the counter restarts, isTsRecorded
                                    // lets the next byte 3 restart recording, and the new
                                    // timestamp becomes _previousTimestamp for the text that
                                    // follows. _timestamp and _commandCode are cleared for the
                                    // next command.
                                    if (_timestampRecorded == 3)
                                    {
                                        _timestampRecorded = 0;

                                        if (_commandCode == "T")
                                        {
                                            isTsRecorded = true;
                                        }

                                        _previousTimestamp = !_timestamp.Equals("00:00:00") ? _timestamp : _currentTimestamp;
                                        _timestamp = "";
                                        _commandCode = "";
                                        _skipCharNew = false;
                                        //Skip the timestamp count 3 for multiple line for same line

                                    }
                                }
                                // D handler: the last typed char is dropped and the shortened line
                                // is sent again, but only once text for this timestamp has already
                                // gone out (isLineContainsChar). Recording resumes afterwards.
                                if (_commandCode == "D" && _lineData.Length != 0)
                                {
                                    _lineData.Remove(_lineData.Length - 1, 1);
                                    string deleteData = _previousTimestamp + "-" + false.ToString() + "-" + _meetId + "-" + _lineData.ToString();
                                    SetLiveStreamLine(_previousTimestamp, _lineData.ToString());
                                    if (_previousTimestamp != "" && isLineContainsChar)
                                        SendToSocket(deleteData, _lineId.ToString(), false, false);

                                    _startLineRecording = true;
                                    _commandCode = "";

                                    // When the line becomes empty, the last QuavaRioUILine entry
                                    // is withdrawn with a bridgeData isBack message, and its page
                                    // and line numbers are restored into pageNumber and
                                    // lineNumber; with no entry left they become 1 and 1. The
                                    // matching buffered line is only logged here, not removed.
                                    if (_lineData.Length == 0)
                                    {
                                        if (QuavaRioUILine.Count > 0)
                                        {
                                            pageNumber = Convert.ToInt32(QuavaRioUILine[QuavaRioUILine.Count - 1].pageNo);
                                            lineNumber = Convert.ToInt32(QuavaRioUILine[QuavaRioUILine.Count - 1].lineNo);

                                            var obj = new { updateType = "bridgeData", isline = false, lineId = QuavaRioUILine[QuavaRioUILine.Count - 1].lineId, isBack = true };
                                            SendUpdatedObject(obj);
                                            QuavaRioUILine.RemoveAt(QuavaRioUILine.Count - 1);
                                        }
                                        if (QuavaRioUILine.Count == 0)
                                        {
                                            pageNumber = 1;
                                            lineNumber = 1;
                                        }
                                        _bridgeFirstLineFlag = true;

                                        int lastLine = lineBufferList.IndexOf(lineBufferList.Where(p => p.TimeStamp == _previousTimestamp).FirstOrDefault());
                                        if (lastLine > -1 && lastLine < lineBufferList.Count)
                                        {
                                            log.Info($"Removed at {lastLine} {_previousTimestamp}");
                                        }

                                        // Repeated deletions under one timestamp are counted. The
                                        // first records _deletedLineTimestamp and ends this char;
                                        // each later one under the same timestamp adds 1, and when
                                        // the count passes 3 (the fifth in a row) both current and
                                        // previous timestamps are cleared, so new text waits for a
                                        // fresh timestamp. A different timestamp restarts the
                                        // count.
                                        if (_deletedLineTimestamp == "")
                                        {
                                            _deletedLineTimestamp = _previousTimestamp;
                                            continue;
                                        }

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

                                // R handler: after the replace command come the start timestamp's
                                // fields, a separator, then the end timestamp's fields, each a
                                // value padded to two digits. Fewer than two colons in the start
                                // means start fields are still being read. Example: 10, 15, 20, a
                                // separator, 10, 16, 5 give start 10:15:20 and end 10:16:05, and
                                // then _commandCode is cleared.
                                if (_commandCode == "R")
                                {
                                    char skiper = ':';
                                    int startCharMatchLength = _replaceStartTimestamp.Split(skiper).Length - 1;
                                    int endCharMatchLength = _replaceEndTimestamp.Split(skiper).Length - 1;
                                    if (startCharMatchLength < 2)
                                    {
                                        if (_replaceStartTimestamp == "")
                                        {
                                            //Not-Unicode Character Stream has 1 Extra byte when comparing unicode get rectify that issue
                                            _replaceTimestampRecorded++;
                                            _replaceStartTimestamp += data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();
                                        }
                                        else
                                        {
                                            _replaceTimestampRecorded++;
                                            string minute = data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();
                                            _replaceStartTimestamp = _replaceStartTimestamp + ":" + minute;
                                        }

                                        if (_replaceTimestampRecorded == 3)
                                        {
                                            _replaceTimestampRecorded = 0;
                                        }
                                    }
                                    else
                                    {
                                        // _skipCharNew is false for the first char after the start
                                        // timestamp is complete, so that char (the separator) only
                                        // sets it; later chars build the end timestamp.
                                        if (_skipCharNew)// skipping | char
                                        {
                                            if (_replaceEndTimestamp == "")
                                            {
                                                //Not-Unicode Character Stream has 1 Extra byte when comparing unicode get rectify that issue
                                                _replaceTimestampRecorded++;
                                                _replaceEndTimestamp += data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();
                                            }
                                            else
                                            {
                                                _replaceTimestampRecorded++;
                                                string minute = data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();
                                                if (endCharMatchLength < 2)
                                                {
                                                    _replaceEndTimestamp = _replaceEndTimestamp + ":" + minute;
                                                }
                                            }

                                            if (_replaceTimestampRecorded == 3)
                                            {
                                                _commandCode = "";
                                                _skipCharNew = false;
                                                _replaceTimestampRecorded = 0;
                                            }
                                        }

                                        _skipCharNew = true;
                                    }
                                }


                               
                                // Every char that reaches this point becomes the previous char and
                                // byte for the next char's tests, and the values carry over into
                                // the next event.
                                _previousChar = charData;
                                _previousByte = byteData;

                            }
                            #endregion

                            #region BridgeAlternativeProcessing
                            if (_transcriptionProtocol == "BridgeAlternate")
                            {
                                char charData = indata[i];
                                //Replace Line (ED) --> Replace Page (DT) --> Next Page (NT)
                                //Replace Line (ED)
                                if (_endLineFlagCounter == 1 && charData == 'D' && _previousChar == '\u0002')
                                {
                                    //Remove the last line to Replace the current line                                    
                                    var index = lineBufferList.IndexOf(lineBufferList.Where(p => p.TimeStamp == _previousTimestamp).FirstOrDefault());
                                    _endLineFlagCounter = 0;
                                    if (index != -1 && !_isNewLineWithSameTimestampDummy)
                                    {
                                        _replaceCurrentLine = true;
                                        _lineData.Clear();
                                    }
                                    if (_isNewLineWithSameTimestampDummy) _isNewLineWithSameTimestampDummy = false;
                                }
                                else if (_endLineFlagCounter == 0 && charData == '\u0003' && _previousChar == 'D')
                                {
                                    if (_lineData.Length == 0) _replaceCurrentLine = true;
                                }
                                else if (_endLineFlagCounter == 1 && charData != 'T')
                                {
                                    _endLineFlagCounter = 0;
                                    _replaceCurrentLine = false;
                                }
                                else if (_endLineFlagCounter == 1 && charData == 'T' && _previousChar == '\u0002')
                                {
                                    _replaceCurrentLine = true;
                                    if (_isNewLineWithSameTimestampDummy) _isNewLineWithSameTimestampDummy = false;

                                    _endLineFlagCounter = 0;

                                }

                                // As in Bridge mode, byteData falls back to the last raw byte when
                                // i is past the end of bytesArray.
                                byte byteData = bytesArray[bytesArray.Length - 1];
                                if (i <= bytesArray.Length - 1)
                                    byteData = bytesArray[i];

                                bool skipChar = false;
                                bool isChar = isAlphabet(charData);

                                if (isTsRecorded && (Convert.ToInt32(data[i]) == 3))
                                {
                                    isTsRecorded = false;
                                    _startLineRecording = true;
                                }
                                else if (!isTsRecorded && (Convert.ToInt32(data[i]) == 3) && _commandCode == "" && !_startLineRecording)
                                {
                                    _startLineRecording = true;
                                    _replaceCurrentLine = false;
                                }
                                else if (_previousChar == '\u0003' && data[i].ToString() == "2" && _startLineRecording)
                                    _startLineRecording = false;

                                // The same end-of-chunk carry-over as in Bridge mode, so a command
                                // split across chunks is finished in the next event.
                                if (Commands.Contains(Convert.ToInt32(data[i])) && !(isAlphabet(_previousChar)) && i == indata.Length - 1)
                                {
                                    _commandCodesData = $"{_previousChar}{charData}";
                                    _commandCodesByte.Add(_previousByte);
                                    _commandCodesByte.Add(byteData);
                                    break;
                                }

                                #region Define Job
                                // The define-job block is collected and applied exactly as in
                                // Bridge mode.
                                if (charData == 0x0C && _commandCode == "")
                                {
                                    _defineJobFlag = true;
                                    _previousChar = charData;
                                    _previousByte = byteData;
                                    continue;
                                }
                                //Check for STX (0x03)
                                if (_defineJobFlag && charData == '\u0003')
                                {
                                    //Update Reporter Names
                                    if (_reporterNames.Length > 0 && _reporterNames.ToString().Contains('\t'))
                                    {

                                        var arr = _reporterNames.ToString().Split('\t');
                                        if (arr[0] != "" && arr[1] != "")
                                        {
                                            if (lineBufferList.Count > 0)
                                            {
                                                int lastIndex = lineBufferList.Count - 1;
                                                int lineId = lineBufferList[lastIndex].LineId;
                                                ReplaceLineInBufferList(arr[0], arr[1], lineId, lastIndex);
                                                _startLineRecording = true;
                                            }
                                        }

                                    }

                                    //stop Recording Define Job Char
                                    _defineJobFlag = false;
                                    _reporterNames.Clear();

                                }

                                if (_defineJobFlag)
                                    _reporterNames.Append(charData);

                                #endregion

                                // The same control-sequence test as in Bridge mode, ending live
                                // editing and keeping the command char out of the line.
                                if ((i + 1 < indata.Length) && !isAlphabet(indata[i + 1]) && !isAlphabet(_previousChar) && '\u0002'.Equals(_previousChar) && (data[i].ToString() == "82" || data[i].ToString() == "70" || data[i].ToString() == "78" || data[i].ToString() == "84" || data[i].ToString() == "80" || data[i].ToString() == "69"))
                                {
                                    resumeRecording = false;
                                    skipChar = true;
                                }

                                // Live editing works as in Bridge mode, except that a byte 2 also
                                // counts as a line end in _endLineFlagCounter, which feeds the D
                                // and T checks at the top.
                                if (resumeRecording)
                                {
                                    int index = -1;
                                    index = GetReplacementIndex(timestampWhenReplaceRecieved, true, false);

                                    if (data[i].ToString() == "2")
                                    {
                                        _startLineRecording = false;
                                        _endLineFlagCounter++;
                                        isRecordData = false;
                                        i = i + GetSkipCharCount(i, indata);
                                    }
                                    else if (Convert.ToInt32(data[i]) == 3)
                                        isRecordData = true;

                                    if (isRecordData)
                                    {

                                        if (index > -1 && index < lineBufferList.Count && isChar && !skipChar)
                                        {
                                            string text = lineBufferList[index].LineText;
                                            _isLiveLineReplace = true;
                                            #region Replace and Delete 
                                            // Backspace on the live-edit line trims one char; an
                                            // emptied line is removed from lineBufferList, lData
                                            // and timestamps, and a delete call is made.
                                            if (data[i].ToString() == "68" && !isAlphabet(_previousChar) && !isAlphabet(indata[i + 1]))
                                            {
                                                //Backspace
                                                if (text.Length > 0)
                                                    text = text.Substring(0, text.Length - 1);

                                                lineBufferList[index].LineText = text;
                                                if (text.Length == 0)
                                                {
                                                    //Sent to socket
                                                    RemoveBridgeLine(lineBufferList[index]);

                                                    if (lineBufferList.Count > 0 && index < lineBufferList.Count)
                                                    {
                                                        int findIndex = timestamps.IndexOf(timestamps.Where(x => x.Timestamp == lineBufferList[index].TimeStamp && x.IndexNo == lineBufferList[index].LineId).FirstOrDefault());
                                                        if (findIndex != -1)
                                                            timestamps.RemoveAt(findIndex);
                                                        int removedLineId = lineBufferList[index].LineId;
                                                        SendDbCalls(new { type = "delete", meetId = _meetId, lineId = removedLineId });
                                                        lineBufferList.RemoveAt(index);
                                                        lData.RemoveAt(index);
                                                    }

                                                    _previousChar = indata[i];
                                                    if (i <= bytesArray.Length - 1)
                                                        _previousByte = bytesArray[i];
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                if (_skipFlagAfterReplaceEnd && isChar && _previousChar == '\u0003')
                                                    _skipFlagAfterReplaceEnd = false;

                                                if (!_skipFlagAfterReplaceEnd)
                                                {
                                                    text += indata[i].ToString();
                                                    isAllowSymbol = true;
                                                }


                                                lineBufferList[index].LineText = text;
                                            }
                                            #endregion

                                            int lineId = lineBufferList[index].LineId;
                                            int idx = index;

                                            lData[index].timestamp = timestampWhenReplaceRecieved;
                                            lData[index].text = text;

                                            // The message format matches the Bridge live edit, so
                                            // clients handle both modes the same way.
                                            var breplace = $"lineReplace-{lineId}-{idx}-{_isLiveLineReplace}-{_meetId}-{timestampWhenReplaceRecieved}-{text}";

                                            SetReplaceLine(lineId, timestampWhenReplaceRecieved, text);
                                            Thread.Sleep(20);
                                            SendToSocket(breplace, _lineId.ToString(), false, false);

                                            SendDbCalls(new { type = "replace", meetId = _meetId, lineId = lineId, timestamp = timestampWhenReplaceRecieved, text = text });
                                            _isLiveLineReplace = false;
                                        }
                                        else if (data[i] == 253)
                                        {
                                            if (isAllowSymbol)
                                            {
                                                string text = lineBufferList[index].LineText;
                                                if (i <= bytesArray.Length - 1)
                                                    text += Convert.ToChar(bytesArray[i]).ToString();
                                                lineBufferList[index].LineText = text;

                                                int lineId = lineBufferList[index].LineId;
                                                int idx = index;
                                                lData[index].timestamp = timestampWhenReplaceRecieved;
                                                lData[index].text = text;

                                                var breplace = $"lineReplace-{lineId}-{idx}-{_isLiveLineReplace}-{_meetId}-{timestampWhenReplaceRecieved}-{text}";

                                                SetReplaceLine(lineId, timestampWhenReplaceRecieved, text);
                                                Thread.Sleep(20);
                                                SendToSocket(breplace, _lineId.ToString(), false, false);

                                                SendDbCalls(new { type = "replace", meetId = _meetId, lineId = lineId, timestamp = timestampWhenReplaceRecieved, text = text });
                                                _isLiveLineReplace = false;
                                            }
                                        }
                                    }

                                    _previousChar = indata[i];
                                    if (i <= bytesArray.Length - 1)
                                        _previousByte = bytesArray[i];
                                    continue;
                                }
                                else
                                {
                                    // Start line recording
                                    if (_startLineRecording)
                                    {
                                        if (isChar)
                                        {
                                            //Only Append first character of line as little capital letter
                                            if (_isNewLineBasedOnLineNo)
                                            {
                                                int lastIndex = lineBufferList.Count - 1;
                                                if (lastIndex >-1)
                                                {
                                                    if (lineBufferList[lastIndex].ReplaceCurrentLine)
                                                    {
                                                        _lineData.Clear();
                                                        lineBufferList[lastIndex].ReplaceCurrentLine = false;
                                                    }
                                                    else
                                                    {
                                                        if (_previousTimestamp != "" && _lineData.ToString().Trim().Length != 0)
                                                        {
                                                            LineBuffer lBuffer = new LineBuffer();
                                                            lBuffer.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _previousLineNo);

                                                            lBuffer.LineId = _lineId;
                                                            _lineId++;
                                                            lineBufferList.Add(lBuffer);
                                                            AddToList(lBuffer, -1);

                                                            SendDbCalls(new { type = "push", meetId = _meetId, text = lBuffer.LineText, timestamp = lBuffer.TimeStamp, lineId = lBuffer.LineId });

                                                        }
                                                        _lineData.Clear();
                                                        _isNewLineWithSameTimestamp = true;
                                                        _isNewLineWithSameTimestampDummy = true;
                                                    }
                                                }
                                                _isNewLineBasedOnLineNo = false;
                                            }
                                            if (skipChar && isAlphabet(_previousChar))
                                                _lineData.Append(indata[i].ToString());
                                            if (!skipChar && (_commandCode != "T" && _commandCode != "R"))
                                                _lineData.Append(indata[i].ToString());

                                            string data1 = _previousTimestamp + "-" + _isNewLineWithSameTimestamp.ToString() + "-" + _meetId + "-" + _lineData.ToString();
                                            SetLiveStreamLine(_previousTimestamp, _lineData.ToString());

                                            // With _replaceCurrentLine set, CallReplaceEvent
                                            // handles the char and the normal send below is
                                            // skipped; the text still builds up in _lineData.
                                            if (_previousTimestamp != "" && !_startLineReplace && _currentTimestamp != "" && _replaceCurrentLine)
                                            {
                                                CallReplaceEvent(indata, i);
                                            }
                                            if (_previousTimestamp != "" && !_startLineReplace && _currentTimestamp != "" && _lineData.ToString().Trim().Length > 0)
                                            {
                                                if (_isNewLineWithSameTimestamp) _isNewLineWithSameTimestamp = false;

                                                if (!_replaceCurrentLine)
                                                    SendToSocket(data1, _lineId.ToString(), false, false);

                                                if (_currentLineReplacedTimestamp != "")
                                                {
                                                    ResetReplaceFlag("");
                                                }
                                            }
                                            // In this mode a filtered line also counts as a line
                                            // end, so the D and T checks at the top can follow it.
                                            if (_lineData.ToString().Contains(_bridgeFilterString))
                                            {
                                                _lineData.Clear();
                                                _startLineRecording = false;
                                                _endLineFlagCounter++;
                                            }
                                        }
                                        // The raw-byte handling for 253 matches Bridge mode,
                                        // including the mapping of 146 to char 8217.
                                        if (data[i] == 253)
                                        {
                                            if (i <= bytesArray.Length - 1 && bytesArray[i] == 146)
                                                _lineData.Append(Convert.ToChar(8217).ToString()); //fix for single quote
                                            else if (i <= bytesArray.Length - 1)
                                                _lineData.Append(Convert.ToChar(bytesArray[i]).ToString());
                                            //Send casefile to clients
                                            string data1 = _previousTimestamp + "-" + _isNewLineWithSameTimestamp.ToString() + "-" + _meetId + "-" + _lineData.ToString();
                                            SetLiveStreamLine(_previousTimestamp, _lineData.ToString());

                                            if (_previousTimestamp != "" && !_startLineReplace && _currentTimestamp != "" && _lineData.ToString().Trim().Length > 0)
                                            {
                                                if (_isNewLineWithSameTimestamp) _isNewLineWithSameTimestamp = false;
                                                SendToSocket(data1, "", false, false);
                                            }

                                            _previousChar = indata[i];
                                            if (i <= bytesArray.Length - 1)
                                                _previousByte = bytesArray[i];
                                        }
                                        // A byte 2 ends the line and counts it in
                                        // _endLineFlagCounter even when no text was typed, unlike
                                        // Bridge mode.
                                        if (data[i].ToString() == "2")
                                        {
                                            _startLineRecording = false;
                                            _endLineFlagCounter++;
                                            i = i + GetSkipCharCount(i, indata);
                                        }
                                    }
                                }

                                //Start Replacing
                                if (_startLineReplace)
                                {
                                    if (isAlphabet(indata[i]))
                                    {
                                        _replacementText += indata[i].ToString();
                                    }
                                }

                                //Start Paging
                                bool hasNext = i + 1 < indata.Length;
                                if (data[i].ToString() == "80" && hasNext && !isAlphabet(indata[i + 1]) && !isAlphabet(_previousChar))
                                {
                                    _commandCode = "P";
                                    _previousChar = charData;
                                    _previousByte = byteData;
                                    continue;
                                }
                                else
                                {
                                    if (_commandCode == "P")
                                    {
                                        _pageNo = data[i];
                                        _commandCode = "";
                                    }
                                }
                                //------------------

                                //Start Newline
                                if (data[i].ToString() == "78" && hasNext && !isAlphabet(indata[i + 1]) && !isAlphabet(_previousChar))
                                {
                                    _commandCode = "N";
                                    _previousChar = charData;
                                    _previousByte = byteData;
                                    continue;
                                }
                                else
                                {
                                    if (_commandCode == "N")
                                    {
                                        _previousLineNo = _lineNo;
                                        _lineNo = data[i];
                                        _commandCode = "";
                                        // A line number read here arms _isNewLineBasedOnLineNo, so
                                        // the next alphabet char first commits or drops the text
                                        // typed so far.
                                        _isNewLineBasedOnLineNo = true;
                                    }
                                }
                                //------------------

                                //Start Timestamp
                                if (((data[i].ToString() == "84" && hasNext && !(isAlphabet(indata[i + 1]) && indata[i + 1] != ' '))) ||
                                    (!hasNext && data[i].ToString() == "84" && !isAlphabet(_previousChar)))
                                {
                                    if (isAlphabet(_previousChar))
                                        continue;

                                    if (timestampWhenReplaceRecieved != "")
                                    {
                                        resumeRecording = false;
                                    }
                                    if (!hasNext)
                                    {
                                        if (_currentTimestamp != null)
                                        {
                                            string[] ts = _currentTimestamp.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                                            if (_useIncrementedHour)
                                            {
                                                _timestamp += _incrementedHour;
                                                _timestampRecorded++;
                                            }
                                            if (ts.Length != 0 && !_useIncrementedHour)
                                            {
                                                _timestampRecorded++;
                                                int hour = short.Parse(ts[0]) + 1;
                                                _timestamp += hour.ToString();

                                                _useIncrementedHour = true;
                                                _incrementedHour = _timestamp;
                                            }
                                        }
                                    }

                                    _commandCode = "T";
                                    // A timestamp marker cancels a pending line-number split,
                                    // because the timestamp handling commits the line itself.
                                    _isNewLineBasedOnLineNo = false;

                                    continue;
                                }
                                //---------------

                                //Start Replace
                                if (((data[i].ToString() == "82" && '\u0002'.Equals(_previousChar)) && hasNext && !isAlphabet(indata[i + 1]) && !isAlphabet(_previousChar)))
                                {
                                    if (_previousTimestamp != "" && _currentTimestamp != "")
                                    {
                                        timestampWhenReplaceRecieved = _currentTimestamp;
                                    }

                                    isReplacementDataCollecting = true;

                                    _commandCode = "R";

                                    _startLineReplace = true;
                                    var obj = new { updateType = "updateLines", isLineContainsChar = this.IsBridgeStreaming, data = this.QuavaRioUILine, meetId = this.LocalSessionId.ToString() };
                                    SendUpdatedObject(obj);
                                    Console.WriteLine("Replace Command received");
                                    ResetReplaceFlag(timestampWhenReplaceRecieved);
                                    if (replaceBufferList.Count > 0)
                                    {
                                        replaceBufferList.Clear();
                                    }
                                    if (_previousTimestamp != "" && _lineData.ToString().Trim().Length != 0)
                                    {
                                        LineBuffer replaceObj = new LineBuffer();
                                        replaceObj.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _previousLineNo);

                                        if (!replaceObj.LineText.Contains(_bridgeFilterString))
                                        {
                                            if (replaceObj.LineText.Contains(FilterCharacters[1]) && replaceObj.LineText.Length == 1)
                                                RemoveBridgeLine(replaceObj);
                                            else
                                            {
                                                replaceObj.LineId = _lineId;
                                                _lineId++;
                                                lineBufferList.Add(replaceObj);
                                                AddToList(replaceObj, -1);

                                                SendDbCalls(new { type = "push", meetId = _meetId, text = replaceObj.LineText, timestamp = replaceObj.TimeStamp, lineId = replaceObj.LineId });

                                                timestamps.Add(new RenderedTimestamps { Timestamp = replaceObj.TimeStamp, IndexNo = replaceObj.LineId });
                                            }
                                        }
                                        else
                                            RemoveBridgeLine(replaceObj);

                                        _previousTimestamp = "";
                                        _lineData.Clear();


                                    }
                                    Thread.Sleep(2000);

                                    _commandCodesData = indata.Substring(i + 1);
                                    for (int j = i + 1; j < bytesArray.Length; j++)
                                        _commandCodesByte.Add(bytesArray[j]);
                                    break;
                                }
                                //--------------

                                //Start End Replace
                                if (((data[i].ToString() == "69" && hasNext && !isAlphabet(indata[i + 1])) && !isAlphabet(_previousChar)))
                                {
                                    _commandCode = "E";
                                    _skipFlagAfterReplaceEnd = true;
                                    _startLineReplace = false;
                                    isAllowSymbol = false;
                                    isReplacementDataCollecting = false;
                                    if (_previousTimestamp != "" && _lineData.Length != 0)
                                    {
                                        LineBuffer replaceObj = new LineBuffer();

                                        replaceObj.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _lineNo);
                                        if (_lineData.ToString().Trim().Length > 0 && !_lineData.ToString().Contains(_bridgeFilterString))
                                            replaceBufferList.Add(replaceObj);
                                        _previousTimestamp = "";
                                        RemoveUnWantedReplaceLines();
                                        _lineData.Clear();
                                        _bridgeFirstLineFlag = true;
                                    }

                                    if (replaceBufferList != null && replaceBufferList.Count > 0)
                                    {
                                        //Set Last Replace Timestamp
                                        _currentLineReplacedTimestamp = _replaceStartTimestamp;

                                        int startIndex = -1;

                                        startIndex = GetReplacementIndex(_replaceStartTimestamp, true, true);
                                        int endIndex = -1;
                                        endIndex = GetReplacementIndex(_replaceEndTimestamp, false, false);

                                        bool isLineAdded = false;

                                        //Dummy check for start line index find
                                        if (startIndex == -1)
                                        {
                                            RenderedTimestamps sInd = timestamps.Where(x => x.Timestamp == _replaceStartTimestamp).LastOrDefault();
                                            if (sInd != null)
                                            {
                                                startIndex = lineBufferList.IndexOf(lineBufferList.Where(x => x.LineId == sInd.IndexNo).FirstOrDefault());
                                            }
                                            else
                                            {
                                                startIndex = FindIndexToReplaceOrInsert();
                                            }
                                        }

                                        if (startIndex != -1) startIndex = CheckSameTimestampInFirstReplacementLine(startIndex);

                                        if (startIndex != -1 && endIndex != -1)
                                        {
                                            if (_replaceStartTimestamp != string.Empty && _replaceEndTimestamp != string.Empty)
                                            {
                                                int lineCountAfterReplace = endIndex - startIndex;
                                                // Here the surplus count is worked out but
                                                // deleteInBetweenLine is set false, so the delete
                                                // step after the loop is not armed by this plan.
                                                if (replaceBufferList.Count < lineCountAfterReplace)
                                                {
                                                    replaceEndIndex = endIndex;
                                                    deleteInBetweenLine = false;
                                                    deleteLineCount = lineCountAfterReplace - replaceBufferList.Count;
                                                    log.Info($"DeleteLineCount (2507) : {deleteLineCount.ToString()}");
                                                }
                                            }
                                        }
                                        if (replace_But_Add && startIndex == -1)
                                        {
                                            ReplaceAddNewLine();
                                            replace_But_Add = false;
                                            isLineAdded = true;
                                        }
                                        else
                                        {
                                            replace_But_Add = false;

                                            //re calculate start index
                                            if (startIndex == -1 && _replaceStartTimestamp != "")
                                            {
                                                if (replaceBufferList != null && replaceBufferList.Count > 0)
                                                {
                                                    for (int itStartTS = 0; itStartTS < replaceBufferList.Count; itStartTS++)
                                                    {
                                                        string findTimestamp = replaceBufferList[itStartTS].TimeStamp;
                                                        int timestampIndex = lineBufferList.IndexOf(lineBufferList.Where(p => p.TimeStamp == findTimestamp).FirstOrDefault());
                                                        if (timestampIndex > startIndex)
                                                        {
                                                            startIndex = GetReplacementIndex(findTimestamp, true, true);
                                                            startIndex = timestampIndex - itStartTS;
                                                            _replaceStartTimestamp = findTimestamp;
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (startIndex == -1)
                                                {
                                                    startIndex = GetIndexByUsingTicks(_replaceStartTimestamp);

                                                }

                                                if (startIndex != -1 && endIndex != -1)
                                                {
                                                    if (_replaceStartTimestamp != string.Empty && _replaceEndTimestamp != string.Empty)
                                                    {
                                                        int lineCountAfterReplace = endIndex - startIndex;
                                                        if (replaceBufferList.Count < lineCountAfterReplace)
                                                        {
                                                            replaceEndIndex = endIndex;
                                                            deleteInBetweenLine = false;
                                                            deleteLineCount = lineCountAfterReplace - replaceBufferList.Count;
                                                            log.Info($"DeleteLineCount (2554) : {deleteLineCount.ToString()}");
                                                        }
                                                    }
                                                }
                                            }

                                            if (endIndex == -1 && _replaceEndTimestamp != "")
                                            {
                                                //Dummy check for end line index find
                                                if (replaceBufferList != null && replaceBufferList.Count > 0)
                                                {
                                                    for (int itEndTS = replaceBufferList.Count - 1; itEndTS >= 0; itEndTS--)
                                                    {
                                                        string findTimestamp = replaceBufferList[itEndTS].TimeStamp;
                                                        int timestampIndex = lineBufferList.IndexOf(lineBufferList.Where(p => p.TimeStamp == findTimestamp).FirstOrDefault());
                                                        if (timestampIndex > endIndex && timestampIndex > startIndex)
                                                        {
                                                            endIndex = GetReplacementIndex(findTimestamp, false, false);
                                                            endIndex = timestampIndex + itEndTS;
                                                            _replaceEndTimestamp = findTimestamp;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }


                                            // Replacement lines are applied in order as in Bridge
                                            // mode; in-between insertion is not attempted in this
                                            // mode.
                                            for (int x = 0; x < replaceBufferList.Count; x++)
                                            {
                                                if (startIndex > -1)
                                                {
                                                    if (x == 0)
                                                    {
                                                        if (lineBufferList[startIndex].TimeStamp != replaceBufferList[x].TimeStamp)
                                                        {
                                                            _replacedStartTimestamp = replaceBufferList[x].TimeStamp;
                                                        }

                                                        if (endIndex > -1 && endIndex < lineBufferList.Count && lineBufferList[endIndex].TimeStamp != replaceBufferList[replaceBufferList.Count - 1].TimeStamp)
                                                        {
                                                            _replacedEndTimestamp = replaceBufferList[replaceBufferList.Count - 1].TimeStamp;
                                                        }
                                                    }

                                                    #region If Already send , send updated replaced line
                                                    if (yetToSend.Count > 0)
                                                    {
                                                        int foundInd = yetToSend.FindIndex((str) => str.Contains(lineBufferList[startIndex].TimeStamp));
                                                        if (foundInd > -1)
                                                        {
                                                            yetToSend[foundInd] = replaceBufferList[x].TimeStamp + "-" + _meetId + "-" + replaceBufferList[x].LineText;
                                                        }
                                                    }
                                                    #endregion

                                                    if (startIndex < lineBufferList.Count)
                                                    {
                                                        #region Insert Inbetween Check
                                                        try
                                                        {
                                                            // isLineInsertInBetween is forced false, so
                                                            // CheckLineInsertInBetween and InsertInBetweenLine
                                                            // are never called in this mode.
                                                            if (startIndex != -1) isLineInsertInBetween = false;
                                                            #endregion

                                                            #region Check and delete difference between the lines
                                                            // The surplus is computed as every line after
                                                            // startIndex and logged; with deleteInBetweenLine
                                                            // left false it does not trigger the delete step.
                                                            if (x == replaceBufferList.Count - 1 && _replaceEndTimestamp == "" && !deleteInBetweenLine)
                                                            {
                                                                if (lineBufferList.Count - 1 > startIndex)
                                                                {
                                                                    if (repBufLineCount > replaceBufferList.Count)
                                                                    {
                                                                        repBufLineCount = 0;
                                                                        replaceEndIndex = lineBufferList.Count;
                                                                        deleteInBetweenLine = false;
                                                                        deleteLineCount = lineBufferList.Count - 1 - startIndex;
                                                                        log.Info($"DeleteLineCount (2665) : {deleteLineCount.ToString()}");

                                                                    }
                                                                }
                                                            }
                                                            #endregion


                                                            #region Check new line with same time stamp
                                                            // The minute-00 correction matches Bridge mode: old
                                                            // 11:00:05 with new 11:12:30 gives 11:00:30.
                                                            string[] arrTime = lineBufferList[startIndex].TimeStamp.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                                            string[] arrTimeUpdate = replaceBufferList[x].TimeStamp.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                                            if (short.Parse(arrTime[1]) == 0 && short.Parse(arrTimeUpdate[1]) > 10)
                                                            {
                                                                replaceBufferList[x].TimeStamp = arrTimeUpdate[0] + ":00:" + arrTimeUpdate[2];
                                                            }
                                                            #endregion

                                                            #region Change 8AM to 7AM then If Text changed 7AM back to 8AM.
                                                            LineBuffer lineInfo = null;
                                                            if (startIndex == lineBufferList.Count - 1 && replaceBufferList.Count == 1)
                                                            {
                                                                if (
                                                                    lineBufferList[startIndex].PageNumber == replaceBufferList[0].PageNumber &&
                                                                        lineBufferList[startIndex].LineNumber == replaceBufferList[0].LineNumber
                                                                    )
                                                                {
                                                                    if (lineBufferList[startIndex].TimeStamp == replaceBufferList[0].TimeStamp && GetIsDifferentData(startIndex, 0))
                                                                    {
                                                                        lineInfo = new LineBuffer()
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
                                                            }
                                                            #endregion

                                                            if (lineBufferList[startIndex].TimeStamp != replaceBufferList[x].TimeStamp)
                                                            {
                                                                timestamps.Add(new RenderedTimestamps { Timestamp = replaceBufferList[x].TimeStamp, IndexNo = lineBufferList[startIndex].LineId });
                                                            }

                                                            lineBufferList[startIndex].TimeStamp = replaceBufferList[x].TimeStamp;
                                                            lineBufferList[startIndex].LineText = replaceBufferList[x].LineText;

                                                            if (startIndex == lineBufferList.Count - 1)
                                                                timestampWhenReplaceRecieved = replaceBufferList[x].TimeStamp;

                                                            if (startIndex == lineBufferList.Count - 1) _isLiveLineReplace = true;

                                                            int lineId = lineBufferList[startIndex].LineId;
                                                            int idx = startIndex;

                                                            lData[startIndex].timestamp = lineBufferList[startIndex].TimeStamp;
                                                            lData[startIndex].text = lineBufferList[startIndex].LineText;

                                                            var breplace = $"lineReplace-{lineId}-{idx}-{_isLiveLineReplace}-{_meetId}-{lineBufferList[startIndex].TimeStamp}-{lineBufferList[startIndex].LineText}";

                                                            SetReplaceLine(lineId, lineBufferList[startIndex].TimeStamp, lineBufferList[startIndex].LineText);


                                                            if (_isLiveLineReplace) _isLiveLineReplace = false;

                                                            Thread.Sleep(20);
                                                            SendToSocket(breplace, _lineId.ToString(), false, false);

                                                            SendDbCalls(new { type = "replace", meetId = _meetId, lineId = lineId, timestamp = lineBufferList[startIndex].TimeStamp, text = lineBufferList[startIndex].LineText });


                                                            // Restoring the old copy matches Bridge mode but
                                                            // sends without the one-second pause.
                                                            if (lineInfo != null)
                                                            {
                                                                lineBufferList[startIndex].IsReplaced = false;
                                                                lineBufferList[startIndex].Index = -1;
                                                                lineInfo.IsReplaced = false;
                                                                lineInfo.Index = -1;

                                                                _isNewLineWithSameTimestamp = true;


                                                                string dataWS1 = lineInfo.TimeStamp + "-" + _isNewLineWithSameTimestamp.ToString() + "-" + _meetId + "-" + lineInfo.LineText;
                                                                SetLiveStreamLine(lineInfo.TimeStamp, lineInfo.LineText);
                                                                SendToSocket(dataWS1, "", false, false);

                                                                _isNewLineWithSameTimestamp = false;
                                                                lineInfo.LineId = _lineId;
                                                                _lineId++;
                                                                lineBufferList.Add(lineInfo);
                                                                AddToList(lineInfo, -1);
                                                                SendDbCalls(new { type = "push", meetId = _meetId, text = lineInfo.LineText, timestamp = lineInfo.TimeStamp, lineId = lineInfo.LineId });

                                                                timestamps.Add(new RenderedTimestamps { Timestamp = lineInfo.TimeStamp, IndexNo = lineInfo.LineId });

                                                                timestampWhenReplaceRecieved = lineInfo.TimeStamp;

                                                            }
                                                            startIndex++;
                                                            isLineAdded = true;
                                                        }
                                                        catch (Exception)
                                                        {
                                                            log.Info($"Error Occurred (2792) startIndex{startIndex}" + $"  lineBufferList.Count {lineBufferList.Count}");
                                                            startIndex++;
                                                        }
                                                    }
                                                    else // add new line
                                                    {
                                                        // Lines past the end are sent and appended as in
                                                        // Bridge mode, without the five-second pause.
                                                        _isNewLineWithSameTimestamp = true;
                                                        var data1 = replaceBufferList[x].TimeStamp + "-" + _isNewLineWithSameTimestamp.ToString() + "-" + _meetId + "-" + replaceBufferList[x].LineText;
                                                        SetLiveStreamLine(replaceBufferList[x].TimeStamp, replaceBufferList[x].LineText);
                                                        SendToSocket(data1, "", false, true);
                                                        startIndex++;
                                                        isLineAdded = true;

                                                        if (_isNewLineWithSameTimestamp) _isNewLineWithSameTimestamp = false;

                                                        LineBuffer newLine = new LineBuffer();
                                                        newLine.SetLineBuffer(replaceBufferList[x].TimeStamp, replaceBufferList[x].LineText, replaceBufferList[x].PageNumber, replaceBufferList[x].LineNumber);
                                                        if (newLine.LineText.Contains(FilterCharacters[1]) && newLine.LineText.Length == 1)
                                                            RemoveBridgeLine(newLine);
                                                        else
                                                        {
                                                            newLine.LineId = _lineId;
                                                            _lineId++;
                                                            lineBufferList.Add(newLine);
                                                            AddToList(newLine, -1);
                                                            SendDbCalls(new { type = "push", meetId = _meetId, text = newLine.LineText, timestamp = newLine.TimeStamp, lineId = newLine.LineId });
                                                            timestamps.Add(new RenderedTimestamps { Timestamp = newLine.TimeStamp, IndexNo = newLine.LineId });
                                                            timestampWhenReplaceRecieved = replaceBufferList[x].TimeStamp;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // With no start line, each replacement line is
                                                    // appended, sharing a timestamp only with an
                                                    // identical timestamp just before it.
                                                    if (x > 0) _isNewLineWithSameTimestamp = replaceBufferList[x - 1].TimeStamp == replaceBufferList[x].TimeStamp;
                                                    var data1 = replaceBufferList[x].TimeStamp + "-" + _isNewLineWithSameTimestamp.ToString() + "-" + _meetId + "-" + replaceBufferList[x].LineText;
                                                    SetLiveStreamLine(replaceBufferList[x].TimeStamp, replaceBufferList[x].LineText);
                                                    SendToSocket(data1, "", false, true);
                                                    isLineAdded = true;

                                                    if (_isNewLineWithSameTimestamp) _isNewLineWithSameTimestamp = false;

                                                    LineBuffer newLine = new LineBuffer();
                                                    newLine.SetLineBuffer(replaceBufferList[x].TimeStamp, replaceBufferList[x].LineText, replaceBufferList[x].PageNumber, replaceBufferList[x].LineNumber);
                                                    if (newLine.LineText.Contains(FilterCharacters[1]) && newLine.LineText.Length == 1)
                                                        RemoveBridgeLine(newLine);
                                                    else
                                                    {
                                                        newLine.LineId = _lineId;
                                                        _lineId++;
                                                        lineBufferList.Add(newLine);
                                                        AddToList(newLine, -1);
                                                        SendDbCalls(new { type = "push", meetId = _meetId, text = newLine.LineText, timestamp = newLine.TimeStamp, lineId = newLine.LineId });
                                                        timestamps.Add(new RenderedTimestamps { Timestamp = newLine.TimeStamp, IndexNo = newLine.LineId });
                                                        timestampWhenReplaceRecieved = replaceBufferList[x].TimeStamp;
                                                    }
                                                }
                                            }
                                        }

                                        // The collected list is kept when nothing was written or
                                        // added.
                                        if (isLineAdded)
                                        {
                                            replaceLineTSCount = 0;
                                            replaceBufferList.Clear();
                                        }
                                    }


                                    if (timestampWhenReplaceRecieved != "")
                                    {
                                        resumeRecording = true;
                                    }

                                    // The same backwards deletion as in Bridge mode, one line per
                                    // pass from replaceEndIndex - 1, when deleteInBetweenLine is
                                    // set.
                                    if (deleteInBetweenLine)
                                    {
                                        Thread.Sleep(25);
                                        int deleteIndex = replaceEndIndex - 1;
                                        if (deleteIndex != -1)
                                        {
                                            for (int i1 = 0; i1 < deleteLineCount; i1++)
                                            {
                                                if (deleteIndex != -1)
                                                {
                                                    int dIndex = deleteIndex;
                                                    int lineId = lineBufferList[deleteIndex].LineId;

                                                    if (isLocalSession)
                                                    {
                                                        DeleteLocalSessionLine(deleteIndex);
                                                    }
                                                    deletedLineIndexes.Add(deleteIndex);
                                                    string linedetails = _meetId + "@" + dIndex.ToString() + "@" + lineId.ToString();
                                                    Thread.Sleep(1000);
                                                    if (socket != null && _clientSocketConnected)
                                                        socket.Emit("deleteBetweenLine", linedetails);

                                                    isLineDeleted = true;
                                                    //Set total lines in delete
                                                    totalLinesDeletedCount++;

                                                    if (lineBufferList.Count > 0 && deleteIndex < lineBufferList.Count)
                                                    {
                                                        int findIndex = timestamps.IndexOf(timestamps.Where(x => x.Timestamp == lineBufferList[deleteIndex].TimeStamp && x.IndexNo == lineBufferList[deleteIndex].LineId).FirstOrDefault());
                                                        if (findIndex != -1)
                                                            timestamps.RemoveAt(findIndex);

                                                        SendDbCalls(new { type = "delete", meetId = _meetId, lineId = lineId });
                                                        lineBufferList.RemoveAt(deleteIndex);
                                                        lData.RemoveAt(deleteIndex);

                                                        if (deleteIndex == lineBufferList.Count)
                                                        {
                                                            Thread.Sleep(2000);

                                                            timestampWhenReplaceRecieved = lineBufferList[lineBufferList.Count - 1].TimeStamp;
                                                        }
                                                    }
                                                    deleteIndex--;
                                                }
                                            }
                                        }
                                        deleteInBetweenLine = false;
                                        deleteLineCount = 0;
                                        log.Info($"RR : DeleteLineCount Reset (2926)");
                                        replaceEndIndex = -1;
                                    }

                                    // The range timestamps are cleared so the next replace starts
                                    // with empty ones.
                                    _replaceEndTimestamp = "";
                                    _replaceStartTimestamp = "";

                                    _previousChar = indata[i];
                                    if (i <= bytesArray.Length - 1)
                                        _previousByte = bytesArray[i];
                                    continue;
                                }
                                //---------------

                                //Start Delete
                                if ((((data[i].ToString() == "68" && '\u0002'.Equals(_previousChar)))))
                                {
                                    if (!isAlphabet(_previousChar))
                                    {

                                        if (!(isAlphabet(indata[i + 1]) || isAlphabet(indata[i + 1])) || !isAlphabet(indata[i + 1]))
                                        {
                                            _commandCode = "D";

                                        }
                                        else
                                        {
                                            _startLineRecording = true;
                                        }

                                        _previousChar = indata[i];
                                        continue;
                                    }
                                }

                                //Start Process Recorded Chars

                                if (_commandCode == "T")
                                {
                                    // The T handler matches Bridge mode, except where noted below.
                                    if (_lineData.ToString().Trim().Length != 0) _isNewLineWithSameTimestamp = false;
                                    if (_skipFlagAfterReplaceEnd) _skipFlagAfterReplaceEnd = false;
                                    if (_timestamp == "")
                                    {
                                        //Not-Unicode Character Stream has 1 Extra byte when comparing unicode get rectify that issue
                                        _timestampRecorded++;
                                        _timestamp += data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();
                                    }
                                    else
                                    {
                                        _timestampRecorded++;
                                        string minute = data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();

                                        if (_timestampRecorded == 2 && lineBufferList.Count > 0)
                                        {
                                            char[] splitter = new char[] { ':' };
                                            // This mode compares the new minute with the last
                                            // buffered line's timestamp only, not with
                                            // _previousTimestamp.
                                            string[] arr = lineBufferList[lineBufferList.Count - 1].TimeStamp.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                                            if (arr.Length == 3)
                                            {
                                                int currentHour = short.Parse(_timestamp);
                                                int currentMinute = short.Parse(minute);

                                                int previousHour = short.Parse(arr[0]);
                                                int previousMinute = short.Parse(arr[1]);
                                                //If Current Timestamp less than not happens

                                                if (currentHour > previousHour && previousMinute == 59 && (currentMinute - previousMinute) < 0)
                                                {
                                                    _useUpdatedMinute = true;
                                                    _previousMinute = minute;
                                                    minute = "00";
                                                }
                                                //If Same Hour , Check minute difference is greater than or euqal 15 minute
                                                if (currentHour == previousHour && (previousMinute == 0 && currentMinute > 15))
                                                {
                                                    _useUpdatedMinute = true;
                                                    _previousMinute = minute;
                                                }
                                            }

                                            //Checking for updated
                                            if (_useUpdatedMinute && short.Parse(minute) == short.Parse(_previousMinute))
                                            {
                                                minute = "00";
                                            }

                                            if (_useUpdatedMinute && minute != "00")
                                            {
                                                _useUpdatedMinute = false;
                                            }
                                        }

                                        if (minute.Length > 2)
                                        {
                                            minute = minute.Substring(0, 2);
                                        }
                                        _timestamp = _timestamp + ":" + minute;
                                    }

                                    if (_timestampRecorded == 3)
                                    {
                                        if (_startLineReplace) repBufLineCount++;
                                        if (isReplacementDataCollecting) replaceLineTSCount++;
                                        _currentTimestamp = _timestamp;

                                        if (timestampWhenReplaceRecieved != "" && !_startLineReplace && timestampWhenReplaceRecieved == _currentTimestamp)
                                        {
                                            timestampWhenReplaceRecieved = "";
                                            _isNewLineWithSameTimestamp = true;
                                        }
                                        else
                                        {
                                            //Same Timestamp line adding
                                            if (_previousTimestamp == _currentTimestamp && _lineData.ToString().Trim().Length != 0 && !_startLineReplace)
                                            {
                                                if (_lineData.ToString().Trim().Length == 1 && Characters.Contains(charData))
                                                    _lineData.Clear();
                                                if (_lineData.ToString().Trim().Length != 0)
                                                {
                                                    LineBuffer lineBuffer = new LineBuffer();
                                                    lineBuffer.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _previousLineNo);
                                                    if (!lineBuffer.LineText.Contains(_bridgeFilterString))
                                                    {
                                                        if (lineBuffer.LineText.Contains(FilterCharacters[1]) && lineBuffer.LineText.Length == 1)
                                                            RemoveBridgeLine(lineBuffer);
                                                        else
                                                        {
                                                            // With _replaceCurrentLine set, the pending text is
                                                            // not added; the last buffered line only takes over
                                                            // the new timestamp.
                                                            if (!_replaceCurrentLine)
                                                            {
                                                                lineBuffer.LineId = _lineId;
                                                                _lineId++;
                                                                lineBufferList.Add(lineBuffer);
                                                                AddToList(lineBuffer, -1);
                                                                SendDbCalls(new { type = "push", meetId = _meetId, text = lineBuffer.LineText, timestamp = lineBuffer.TimeStamp, lineId = lineBuffer.LineId });
                                                                timestamps.Add(new RenderedTimestamps { Timestamp = lineBuffer.TimeStamp, IndexNo = lineBuffer.LineId });
                                                            }
                                                            else
                                                            {
                                                                if (lineBufferList.Count > 0) lineBufferList[lineBufferList.Count - 1].TimeStamp = lineBuffer.TimeStamp;
                                                            }


                                                        }

                                                    }
                                                    else
                                                        RemoveBridgeLine(lineBuffer);
                                                    _isNewLineWithSameTimestamp = true;
                                                    // The dummy flag records that a same-timestamp line
                                                    // was just committed, which the D check at the top
                                                    // reads.
                                                    if (_transcriptionProtocol == "BridgeAlternate") _isNewLineWithSameTimestampDummy = true;
                                                    _lineData.Clear();
                                                }
                                            }
                                        }

                                        if (!_startLineReplace && timestampWhenReplaceRecieved != "")
                                            timestampWhenReplaceRecieved = "";

                                        _bridgeFirstLineFlag = false;
                                    }

                                    if (_lineData.Length != 0)
                                    {
                                        if (_previousTimestamp != _currentTimestamp)
                                        {
                                            LineBuffer lineBuffer = new LineBuffer();

                                            if (_lineData.ToString().Contains("TO*E KEPBS"))
                                            {
                                                _lineData.Replace("TO*E KEPBS", "tokens");
                                            }
                                            lineBuffer.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _previousLineNo);
                                            if (!_startLineReplace && _previousTimestamp != "")
                                            {
                                                if (!_startLineReplace && _previousTimestamp != "" && _lineData.ToString().Trim().Length != 0)
                                                {
                                                    if (!lineBuffer.LineText.Contains(_bridgeFilterString))
                                                    {
                                                        if (lineBuffer.LineText.Contains(FilterCharacters[1]) && lineBuffer.LineText.Length == 1)
                                                            RemoveBridgeLine(lineBuffer);
                                                        else
                                                        {
                                                            // Committing an ordinary line goes through
                                                            // AddObjectToBridgeLineBuffer here instead of the
                                                            // inline steps used in Bridge mode.
                                                            AddObjectToBridgeLineBuffer(lineBuffer);
                                                        }
                                                    }
                                                    else
                                                        RemoveBridgeLine(lineBuffer);
                                                }
                                            }
                                            if (_startLineReplace && _previousTimestamp != "")
                                            {
                                                if (lineBuffer.LineText.Trim().Length > 0 && !_lineData.ToString().Contains(_bridgeFilterString))
                                                    replaceBufferList.Add(lineBuffer);
                                            }
                                            _lineData.Clear();
                                        }
                                        else
                                        {
                                            if (_startLineReplace && _previousTimestamp != "")
                                            {
                                                LineBuffer replaceObj = new LineBuffer();
                                                replaceObj.SetLineBuffer(_previousTimestamp, _lineData.ToString(), _pageNo, _previousLineNo);
                                                if (replaceObj.LineText.Trim().Length > 0 && !_lineData.ToString().Contains(_bridgeFilterString))
                                                {
                                                    replaceBufferList.Add(replaceObj);
                                                    _lineData.Clear();
                                                }
                                            }
                                        }
                                        if (_previousTimestamp == "")
                                        {
                                            _lineData.Clear();
                                        }
                                    }

                                    if (_timestampRecorded == 3)
                                    {
                                        _timestampRecorded = 0;

                                        if (_commandCode == "T")
                                        {
                                            isTsRecorded = true;
                                        }

                                        _previousTimestamp = !_timestamp.Equals("00:00:00") ? _timestamp : _currentTimestamp;
                                        _timestamp = "";
                                        _commandCode = "";
                                        _skipCharNew = false;
                                        //Skip the timestamp count 3 for multiple line for same line

                                    }
                                }

                                // D while replacing the current line edits the last buffered line.
                                // One char is trimmed and sent as a live lineReplace. When the
                                // line becomes empty, the last two buffered lines are removed,
                                // each with a deleteBetweenLine event and a delete call. Their
                                // text is appended to _lineData and their timestamp copied, so the
                                // earlier of the two lines becomes the line being typed again.
                                if (_commandCode == "D" && _replaceCurrentLine)
                                {
                                    int lastIndex = lineBufferList.Count - 1;
                                    if (lastIndex > -1)
                                    {
                                        string text = lineBufferList[lastIndex].LineText;
                                        if (text.Length > 0)
                                            text = text.Substring(0, text.Length - 1);
                                        lineBufferList[lastIndex].LineText = text;
                                        if (text.Length == 0)
                                        {
                                            for (int i1 = 0; i1 < 2; i1++)
                                            {
                                                int lIndex = lineBufferList.Count - 1;
                                                if (lIndex > -1)
                                                {
                                                    int dIndex = lIndex;
                                                    int lineId = lineBufferList[lIndex].LineId;
                                                    
                                                    deletedLineIndexes.Add(lIndex);
                                                    string linedetails = _meetId + "@" + dIndex.ToString() + "@" + lineId.ToString();
                                                    Thread.Sleep(1000);
                                                    if (socket != null && _clientSocketConnected)
                                                        socket.Emit("deleteBetweenLine", linedetails);

                                                    SendDbCalls(new { type = "delete", meetId = _meetId, lineId = lineId });
                                                    _previousTimestamp = lineBufferList[lIndex].TimeStamp;
                                                    _lineData.Append(lineBufferList[lIndex].LineText);
                                                    lineBufferList.RemoveAt(lIndex);
                                                    lData.RemoveAt(lIndex);
                                                }
                                            }
                                            _startLineRecording = true;
                                            _commandCode = "";
                                            _replaceCurrentLine = false;
                                            _previousChar = indata[i];
                                            if (i <= bytesArray.Length - 1)
                                                _previousByte = bytesArray[i];
                                            continue;

                                        }
                                        else
                                        {
                                            //Update Prev Line with Smae Timestamp

                                            int lineId = lineBufferList[lastIndex].LineId;
                                            int idx = lastIndex;

                                            lData[lastIndex].timestamp = _previousTimestamp;
                                            lData[lastIndex].text = text;

                                            // The live flag is the literal true, because this edit
                                            // always targets the line being typed.
                                            var breplace = $"lineReplace-{lineId}-{idx}-{true}-{_meetId}-{_previousTimestamp}-{text}";

                                            SetReplaceLine(lineId, _previousTimestamp, text);
                                            Thread.Sleep(20);
                                            SendToSocket(breplace, _lineId.ToString(), false, false);

                                            SendDbCalls(new { type = "replace", meetId = _meetId, lineId = lineId, timestamp = _previousTimestamp, text = text });
                                            _startLineRecording = true;
                                            _commandCode = "";
                                        }
                                    }
                                }


                                // D with text pending trims one char and sends the line whenever a
                                // previous timestamp exists. If the line becomes empty, the last
                                // QuavaRioUILine entry is withdrawn. Unlike Bridge mode, the last
                                // buffered line is also removed and its text and timestamp come
                                // back into _lineData, so further deletes go on into that line.
                                if (_commandCode == "D" && _lineData.Length != 0)
                                {

                                    _lineData.Remove(_lineData.Length - 1, 1);
                                    string deleteData = _previousTimestamp + "-" + false.ToString() + "-" + _meetId + "-" + _lineData.ToString();
                                    SetLiveStreamLine(_previousTimestamp, _lineData.ToString());
                                    if (_previousTimestamp != "")
                                        SendToSocket(deleteData, _lineId.ToString(), false, false);

                                    _startLineRecording = true;
                                    _commandCode = "";

                                    if (_lineData.Length == 0)
                                    {
                                        if (QuavaRioUILine.Count > 0)
                                        {
                                            pageNumber = Convert.ToInt32(QuavaRioUILine[QuavaRioUILine.Count - 1].pageNo);
                                            lineNumber = Convert.ToInt32(QuavaRioUILine[QuavaRioUILine.Count - 1].lineNo);

                                            var obj = new { updateType = "bridgeData", isline = false, lineId = QuavaRioUILine[QuavaRioUILine.Count - 1].lineId, isBack = true };
                                            SendUpdatedObject(obj);
                                            QuavaRioUILine.RemoveAt(QuavaRioUILine.Count - 1);
                                        }
                                        if (QuavaRioUILine.Count == 0)
                                        {
                                            pageNumber = 1;
                                            lineNumber = 1;
                                        }
                                        _bridgeFirstLineFlag = true;

                                        int lastIndex = lineBufferList.Count - 1;
                                        if (lastIndex > -1)
                                        {
                                            int dIndex = lastIndex;
                                            int lineId = lineBufferList[lastIndex].LineId;
                                            
                                            deletedLineIndexes.Add(lastIndex);
                                            string linedetails = _meetId + "@" + dIndex.ToString() + "@" + lineId.ToString();
                                            Thread.Sleep(1000);
                                            if (socket != null && _clientSocketConnected)
                                                socket.Emit("deleteBetweenLine", linedetails);

                                            SendDbCalls(new { type = "delete", meetId = _meetId, lineId = lineId });
                                            _previousTimestamp = lineBufferList[lastIndex].TimeStamp;
                                            _lineData.Append(lineBufferList[lastIndex].LineText);
                                            lineBufferList.RemoveAt(lastIndex);
                                            lData.RemoveAt(lastIndex);
                                        }

                                        // The same five-in-a-row rule for deletions under one
                                        // timestamp as in Bridge mode clears both timestamps.
                                        if (_deletedLineTimestamp == "")
                                        {
                                            _deletedLineTimestamp = _previousTimestamp;
                                            continue;
                                        }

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
                                else if (_commandCode == "D" && _lineData.Length == 0 && !_startLineRecording)
                                {
                                    _startLineRecording = true;
                                    _commandCode = "";
                                }

                                // Range timestamps are read exactly as in Bridge mode: start
                                // fields, one skipped separator, then end fields.
                                if (_commandCode == "R")
                                {
                                    char skiper = ':';
                                    int startCharMatchLength = _replaceStartTimestamp.Split(skiper).Length - 1;
                                    int endCharMatchLength = _replaceEndTimestamp.Split(skiper).Length - 1;
                                    if (startCharMatchLength < 2)
                                    {
                                        if (_replaceStartTimestamp == "")
                                        {
                                            _replaceTimestampRecorded++;
                                            _replaceStartTimestamp += data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();
                                        }
                                        else
                                        {
                                            _replaceTimestampRecorded++;
                                            string minute = data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();
                                            _replaceStartTimestamp = _replaceStartTimestamp + ":" + minute;
                                        }

                                        if (_replaceTimestampRecorded == 3)
                                        {
                                            _replaceTimestampRecorded = 0;
                                        }
                                    }
                                    else
                                    {
                                        if (_skipCharNew)// skipping | char
                                        {
                                            if (_replaceEndTimestamp == "")
                                            {
                                                //Not-Unicode Character Stream has 1 Extra byte when comparing unicode get rectify that issue
                                                _replaceTimestampRecorded++;
                                                _replaceEndTimestamp += data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();
                                            }
                                            else
                                            {
                                                _replaceTimestampRecorded++;
                                                string minute = data[i] > 9 ? data[i].ToString() : "0" + data[i].ToString();
                                                if (endCharMatchLength < 2)
                                                {
                                                    _replaceEndTimestamp = _replaceEndTimestamp + ":" + minute;
                                                }
                                            }

                                            if (_replaceTimestampRecorded == 3)
                                            {
                                                _commandCode = "";
                                                _skipCharNew = false;
                                                _replaceTimestampRecorded = 0;
                                            }
                                        }

                                        _skipCharNew = true;
                                    }
                                }

                                // As in Bridge mode, the char and byte are kept for the next
                                // char's tests and carry over into the next event.
                                _previousChar = charData;
                                    _previousByte = byteData;

                            }
                            #endregion
                            #region CaseView Decode Processing

                            else if (_transcriptionProtocol == "CaseView")
                            {
                                //Count For Slash B
                                if (data[i].ToString() == "8")
                                {
                                    // slashBCount counts backspace bytes across all events.
                                    slashBCount++;
                                }
                                //
                                int byteData = bytesArray[bytesArray.Length - 1];
                                if (i <= bytesArray.Length - 1)
                                    byteData = bytesArray[i];
                                // Once any chunk contains '\n', _plainTextFileFlag stays set and
                                // every char goes to ProcessPlainTextFile. The test looks at the
                                // whole chunk, so it takes effect from the first char of such a
                                // chunk.
                                if (!_plainTextFileFlag)
                                    _plainTextFileFlag = indata.Contains('\n');
                                //Newline Check fo first Line : Starts

                                if (isCvFirstLine && isAlphabet(indata[i]))
                                {
                                    // The first alphabet char of the session ends first-line mode
                                    // and prepares a new line through SetCaseViewNewLineVariables.
                                    isCvFirstLine = false;
                                    SetCaseViewNewLineVariables();
                                }

                                //Newline Check fo first Line : Ends

                                cvLineReplaceIndex = -1;

                                if (_plainTextFileFlag)
                                    ProcessPlainTextFile(indata, i);
                                else
                                {
                                    //right Back Space Charectors Start
                                    if (data[i].ToString() == "8")
                                    {
                                        if (_lineData.Length != 0)
                                        {
                                            //Removing Back Space Stream to full line if single char new line is defined
                                            //Reduce 1 char for backspace received single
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

                                            // An ordinary backspace removes one char. An emptied
                                            // line waits a second and is flagged for deletion; in
                                            // single-char newline mode it also sets
                                            // _isSkipSingleCharInPreviousLine.
                                            _lineData.Remove(_lineData.Length - 1, 1);
                                            if (_lineData.Length == 0)
                                            {
                                                Thread.Sleep(1000);
                                                _isCurrentlyRemoved = true;
                                                _isDeleteCaseViewLine = true;
                                                //IF last line is single character remove that too one more
                                                if (isOnlyOneCharDefineNewLine) _isSkipSingleCharInPreviousLine = true;
                                            }
                                            else
                                            {
                                                _isDeleteCaseViewLine = false;
                                                _isCurrentlyRemoved = false;
                                            }

                                            // A backspace on a line still marked new only clears
                                            // the flags and sends nothing.
                                            if (isNewLine)
                                            {
                                                isNewLine = false;
                                                _isDeleteCaseViewLine = false;
                                                continue;
                                            }

                                            string backspaceData = isNewLine + "-" + _previousTimestamp + "-" + _isDeleteCaseViewLine + "-" + _deleteLineInCachedFile + "-" + _meetId + "-" + _lineData?.ToString();
                                            SendToSocket(backspaceData, _lineId.ToString(), false, false);
                                        }
                                        else if (cvLineBufferList.Count > 0)
                                        {
                                            _isPreviousLineBackspace = true;
                                            _previousBackspaceCounter++;
                                            if (isNewLine) isNewLine = false;
                                            _isDeleteCaseViewLine = true;
                                            cvLineReplaceIndex = cvLineBufferList.Count - 1;

                                            _lineData = new StringBuilder(cvLineBufferList[cvLineReplaceIndex].lineText);

                                            if (_isSkipSingleCharInPreviousLine)
                                                _isSkipSingleCharInPreviousLine = false;

                                            string backspaceData = isNewLine + "-" + _previousTimestamp + "-" + _isDeleteCaseViewLine + "-" + cvLineReplaceIndex + "-" + _meetId + "-" + _lineData?.ToString();
                                            SendToSocket(backspaceData, _lineId.ToString(), false, false);

                                            if (cvLineBufferList.Count > 0 && cvLineBufferList.Count - 1 < cvLineBufferList.Count)
                                            {
                                                cvLineBufferList.RemoveAt(cvLineBufferList.Count - 1);
                                                lData.RemoveAt(lData.Count - 1);
                                                _lineId--;

                                                SendDbCalls(new { type = "delete", meetId = _meetId });
                                            }

                                            if (_isDeleteCaseViewLine) _isDeleteCaseViewLine = false;
                                        }                                        
                                        else
                                        {
                                            // With nothing to pull back, the state is prepared for
                                            // a new line.
                                            SetCaseViewNewLineVariables();
                                        }
                                        // isPreviousCharIsBackspace lets a later newline sequence
                                        // with no text tell clients to delete the line.
                                        isPreviousCharIsBackspace = true;
                                    }
                                    else
                                    {
                                        //right Back Space Charectors End

                                        if ((data[i].ToString() == "32") && (cvLineBufferList.Count == 0))
                                        {
                                            if (newLineRecievedCount == 0)
                                            {
                                                newLineRecievedCount++;
                                                newLineRecievedIndex = i;
                                            }

                                            if (newLineRecievedCount > 0 && (i - newLineRecievedIndex == 1 || (i - newLineRecievedIndex == 2)))
                                            {
                                                newLineRecievedCount++;
                                                if (newLineRecievedCount == 3 && cvLineBufferList.Count == 0)
                                                {
                                                    //Newline Check fo first Line : Starts
                                                    if (isCvFirstLine)
                                                    {
                                                        isCvFirstLine = false;
                                                        SetCaseViewNewLineVariables();
                                                    }
                                                    //Newline Check fo first Line : Ends
                                                }
                                            }

                                            if (i - newLineRecievedIndex > 2)
                                            {
                                                newLineRecievedIndex = newLineRecievedCount = 0;
                                            }
                                        }
                                        else if (!isAlphabet(indata[i]) && CvNewLineSetStartChars.Contains(byteData) && !isCVNewLineCharIdentify)
                                        {
                                            //162(<) > 126 13(CR) 35(#)
                                            isCVNewLineCharIdentify = true;
                                            startRecording = false;
                                            newLineCharCount++;

                                            if (isOnlyOneCharDefineNewLine)
                                            {
                                                newLineCharCount = 0;
                                                isCVNewLineCharIdentify = false;

                                                if (_lineData.ToString().Trim() != "")
                                                {
                                                    cvLineBufferList.Add(new CVLineBuffer { lineText = _lineData.ToString() });
                                                    lData.Add(new LineData { text = _lineData.ToString(), timestamp = _previousTimestamp, lineId = _lineId.ToString() });

                                                    SendDbCalls(new { type = "push", meetId = _meetId, text = _lineData.ToString() });
                                                    isPreviousCharIsBackspace = false;
                                                }

                                                SetCaseViewNewLineVariables();
                                            }

                                            continue;
                                        }

                                        //Newline Char
                                        if (isCVNewLineCharIdentify)
                                        {

                                            newLineCharCount++;

                                            if (!isAlphabet(indata[i]) && indata[i] == '\uFFFD')
                                            {
                                                newLineCharCount = 0;

                                                if (_lineData.ToString().Trim() != "")
                                                {
                                                    cvLineBufferList.Add(new CVLineBuffer { lineText = _lineData.ToString() });
                                                    lData.Add(new LineData { text = _lineData.ToString(), timestamp = _previousTimestamp, lineId = _lineId.ToString() });

                                                    SendDbCalls(new { type = "push", meetId = _meetId, text = _lineData.ToString() });

                                                    isPreviousCharIsBackspace = false;
                                                }
                                                else if (counter != 0 && _lineData.ToString().Trim().Length == 0 && isPreviousCharIsBackspace && cvLineBufferList.Count > 0)
                                                {
                                                    isPreviousCharIsBackspace = false;
                                                    Thread.Sleep(1000);
                                                    _isDeleteCaseViewLine = true;

                                                    if (isNewLine) isNewLine = false;
                                                    string data4 = isNewLine + "-" + _previousTimestamp + "-" + _isDeleteCaseViewLine + "-" + _deleteLineInCachedFile + "-" + _meetId + "-" + _lineData?.ToString();
                                                    SendToSocket(data4, _lineId.ToString(), false, false);
                                                    if (_isDeleteCaseViewLine) _isDeleteCaseViewLine = false;
                                                }
                                                counter++;
                                                isCVNewLineCharIdentify = false;
                                                SetCaseViewNewLineVariables();

                                            }
                                            else if (newLineCharCount == 6)
                                            {
                                                //Select 6 character chain as set of charters that define new line
                                                isOnlyOneCharDefineNewLine = true;

                                                newLineCharCount = 0;
                                                isCVNewLineCharIdentify = false;
                                                if (_lineData.ToString().Trim() != "")
                                                {
                                                    cvLineBufferList.Add(new CVLineBuffer { lineText = _lineData.ToString() });
                                                    lData.Add(new LineData { text = _lineData.ToString(), timestamp = _previousTimestamp, lineId = _lineId.ToString() });

                                                    SendDbCalls(new { type = "push", meetId = _meetId, text = _lineData.ToString() });
                                                    isPreviousCharIsBackspace = false;
                                                }

                                                SetCaseViewNewLineVariables();
                                            }

                                        }
                                        else if (!isCVNewLineCharIdentify && CvNewLineSetEndChars.Contains(byteData))
                                        {
                                            isCVNewLineCharIdentify = false;

                                            //Select 1 character set of charters that define new line
                                            isOnlyOneCharDefineNewLine = true;
                                            if (_lineData.ToString().Trim() != "")
                                            {
                                                cvLineBufferList.Add(new CVLineBuffer { lineText = _lineData.ToString() });
                                                lData.Add(new LineData { text = _lineData.ToString(), timestamp = _previousTimestamp, lineId = _lineId.ToString() });

                                                SendDbCalls(new { type = "push", meetId = _meetId, text = _lineData.ToString() });

                                                isPreviousCharIsBackspace = false;
                                            }

                                            SetCaseViewNewLineVariables();

                                        }

                                        // While recording, SetIgnoreCharFlag decides whether the
                                        // char is kept. The first kept char of a new line is
                                        // skipped if it is not alphabetic (cvNewLineRecCnt goes to
                                        // 1); otherwise the raw byte is appended as the char with
                                        // the same code, not the decoded char.
                                        if (startRecording)
                                        {
                                            if (_isDeleteCaseViewLine && _lineData.Length == 0)
                                            {
                                                SetCaseViewNewLineVariables();
                                                _isDeleteCaseViewLine = false;
                                            }

                                            SetIgnoreCharFlag(indata[i]);
                                            if (!_ignoreCharFlag && !isCVNewLineCharIdentify)
                                            {
                                                //if First character is not alphabet skip that
                                                if (cvNewLineRecCnt == 0 && !isAlphabet(indata[i])) cvNewLineRecCnt++;
                                                else
                                                {
                                                    char c = Convert.ToChar(bytesArray[i]);
                                                    _lineData.Append(c.ToString());
                                                }

                                                if (_lineData.ToString().Trim().Length > 0) _isNewFlagAndCharOccur = true;
                                            }

                                            if (isNewLine)
                                            {
                                                newLineRecievedCount = 0;
                                                newLineRecievedIndex = 0;
                                            }

                                            // Each change sends the whole line again, and
                                            // newLineCharSetCount is put back to 6 once the line
                                            // has text.
                                            if (_lineData.ToString().Trim() != "" && !isCVNewLineCharIdentify)
                                            {
                                                if (!(newLineCharSetCount == 6)) newLineCharSetCount = 6;
                                                string data2 = isNewLine + "-" + _previousTimestamp + "-" + _isDeleteCaseViewLine + "-" + _deleteLineInCachedFile + "-" + _meetId + "-" + _lineData?.ToString();
                                                SendToSocket(data2, _lineId.ToString(), false, false);
                                                if (isNewLine)
                                                {
                                                    isNewLine = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            SetIgnoreCharFlag(indata[i]);
                                            if (!(indata[i] == '\uFFFD'))
                                            {
                                                if (isAlphabet(indata[i]))
                                                    if (startRecording)
                                                        _lineData.Append(indata[i].ToString());
                                            }
                                        }
                                    }

                                }
                            }

                            #endregion 
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Unhandled exception occurred : {ex}");
                    log.Info($"Unhandled exception occurred (3673) : {ex.StackTrace}");
                }
                // SaveCurrentSession runs after every event that reaches decoding, whether or not
                // it failed, but not after the early returns that only held data back.
                SaveCurrentSession();
            }
            catch (Exception ex2)
            {
                Console.WriteLine($"Unhandled exception occurred : {ex2}");
                log.Info($"Unhandled exception occurred (3681) : {ex2}");
            }
        }
        #endregion
    }
}
