/*
 * Reads a byte stream from a serial port and splits it into display text and in-band commands,
 * keeping the text as page- and line-numbered records. data_recieved walks each received
 * character. Code 2 opens a command and the next character picks which one; calcSkip then gathers
 * its parameter bytes, and procBridgeCmd applies it once calcSkip returns 0. Every other character
 * goes through addLine into buffer and is shown via setPropertyLineText. Command state lives in
 * skipCode, skipChar, skipBuf, skipLength and gProcess, and procBridgeCmd clears most of it when
 * it finishes. Text grouped by timestamp is sent over a TCP client each time the timestamp
 * changes.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Media;
using System.Net.Sockets;
using System.Text;
using System.Windows.Controls;

namespace RealtimeConnectDemoApp
{
    public partial class MainWindow : Window
    {
        public delegate void UpdateUiTextDelegate(string s);
        /// <summary>
        /// Text received since the last stored line; storeLine moves it into a record and empties
        /// it, and the D command trims it one character at a time.
        /// </summary>
        private string buffer = "";
        /// <summary>
        /// Time string set by the T command or restored by D; addLine compares it with
        /// previousTimestamp to decide when to send to the socket.
        /// </summary>
        private string timestamp = "";
        private string inputData = "";
        /// <summary>
        /// Letter that follows the code-2 start character and selects which command calcSkip and
        /// procBridgeCmd handle; empty while none has been read.
        /// </summary>
        private string skipChar = "";
        /// <summary>
        /// Parameter characters gathered for the current command.
        /// </summary>
        private string skipBuf = "";
        /// <summary>
        /// Phase counter for the G command: 0 while reading the first length-prefixed string, 1 for
        /// the second, 2 or more until a code-3 character ends it.
        /// </summary>
        private int gProcess = 0;
        private int page = 1;
        /// <summary>
        /// Length of skipBuf at which the current G string is complete; 0 means the next character
        /// supplies it.
        /// </summary>
        private int skipLength = 0;
        /// <summary>
        /// 1 between an R and an E command: lines go to rplData instead of docData, and property
        /// and display updates are held back.
        /// </summary>
        private int refBuf = 0;
        /// <summary>
        /// Greater than 0 while a command is being read, so incoming characters feed calcSkip
        /// instead of the text buffer.
        /// </summary>
        private int skipCode = 0;
        /// <summary>
        /// Letters of commands seen since the last text character; P, N and F store the pending
        /// line only when this is empty or already holds their own letter, so after text a P stores
        /// the line but a following N does not.
        /// </summary>
        private List<string> cmdBuff = new List<string>();
        private SerialPort _serialPort;
        private int pageNo;
        private int lineNo;
        private int lineNumberPro;
        private string xTime;
        private string lnTime = "";
        private string lnText = "";
        private int refbtime = 0;
        private int refetime = 0;
        /// <summary>
        /// Fallback line number for storeLine; P resets it to 1 and each line stored in R mode
        /// increments it.
        /// </summary>
        private int lineCount;
        private int lnPage;
        private int xTimestamp;
        /// <summary>
        /// Timestamp of the text in currentLineData, the block that addLine sends once the
        /// timestamp moves on.
        /// </summary>
        private string previousTimestamp = "";
        string currentLineData = "";
        /// <summary>
        /// Set after the first connect so sendToSocket keeps using the one TcpClient.
        /// </summary>
        bool clientSocketConnected = false;

        // Socket
        TcpClient clientSocket = new TcpClient();
        NetworkStream serverStream = null;

        public MainWindow()
        {
            InitializeComponent();            
            // Calls the no-argument overload so the radio button starts checked.
            radioButton_Checked();
        }

        public void radioButton_Checked()
        {

            radioButton.IsChecked = true;

        }

        //Setting radio button always check
        public void radioButton_Checked(object sender, RoutedEventArgs e)
        {

            radioButton.IsChecked = true;

        }

        // COM function
        void button_Click(object sender, RoutedEventArgs e)
        {
            // A null port means closed, so the same button opens the port on one click and closes
            // it on the next.
            if (_serialPort == null)
            {
                try
                {
                    string[] ports = SerialPort.GetPortNames();

                    if (ports.Length > 0)
                    {
                        // Only a port named COM22 is used; if ports exist but none has that name,
                        // _serialPort stays null and no message is shown.
                        int _comport = Array.IndexOf(ports, "COM22");

                        if (_comport > -1)
                        {
                            //USB to Serial Port (COM22)
                            _serialPort = new SerialPort(ports[_comport], 38400, Parity.None, 8, StopBits.One);
                            // Opened at 38400 baud, 8 data bits, no parity, one stop bit; an open
                            // failure lands in the catch and leaves the port null.
                            _serialPort.Open();
                        }
                    }
                    else
                    {
                        MessageBox.Show("COM Port service is not enabled on this device");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    _serialPort = null;
                }

                if (_serialPort != null && _serialPort.IsOpen)
                {
                    MessageBox.Show("Port is opend for communication");
                    label.Content = "COM Port Opened";
                    label.Foreground = Brushes.Green;
                    button.Content = "Close COM";

                    // The handler is attached only after a successful open; SerialPort raises it
                    // on a worker thread, not the UI thread.
                    _serialPort.DataReceived += new SerialDataReceivedEventHandler(data_recieved);
                }
            }
            else
            {
                if (_serialPort.IsOpen)
                {
                    CloseComPort();
                }
            }
        }

        /// <summary>
        /// Drains all bytes currently buffered on the port and feeds them one character at a time
        /// through the command and text paths.
        /// </summary>
        private void data_recieved(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort serialPort = (SerialPort)sender;
            int len = serialPort.BytesToRead;
            int bytesRead;
            int offset = 0;
            int remaining = len;
            byte[] data = new byte[len];
            try
            {
                do
                {
                    // Read can return fewer bytes than asked, so the loop keeps reading until
                    // BytesToRead bytes are in or a read returns 0; errors here are ignored and
                    // leave unread slots as zero bytes.
                    bytesRead = serialPort.Read(data, offset, remaining);

                    remaining -= bytesRead;
                    offset += bytesRead;

                } while (remaining > 0 && bytesRead > 0);
            }
            catch (Exception)
            {
            }
            
            try
            {
                if (data.Length > 0)
                {
                    // Each byte maps to the char with the same code, so codes 0 to 255 pass
                    // through unchanged.
                    string inData = byteToString(data);
                    if ((inData != "") && (inData != null))
                    {
                        string ordOfChar = "";
                        for (int l = 0; l < inData.Length; l++)
                        {
                            int x = inData[l];
                            ordOfChar = x.ToString();
                            // Inside a command the first character is its letter and each later
                            // one goes to calcSkip; when calcSkip returns 0 the command is
                            // complete, procBridgeCmd runs, and skipCode 0 returns the loop to
                            // text mode.
                            if (skipCode > 0)
                            {
                                if (skipChar.Length < 1)
                                {
                                    skipChar = inData[l].ToString();
                                }
                                else
                                {
                                    skipCode = calcSkip(inData[l].ToString());
                                    if (skipCode < 1)
                                    {
                                        procBridgeCmd();
                                    }
                                }
                            }

                            else if (ordOfChar == "2")
                            {
                                // Character code 2 starts a command; the character itself is not
                                // added to the text.
                                skipCode = 1;
                            }
                            else
                            {
                                // Any text character ends a run of commands, so cmdBuff is emptied
                                // before the text is added.
                                if (cmdBuff.Count > 0)
                                {
                                    cmdBuff.Clear();
                                }
                                addLine(inData[l].ToString());

                                // The display is refreshed with the printable part of buffer,
                                // except between R and E.
                                if (refBuf < 1)
                                {
                                    setPropertyLineText(plaintext());
                                }
                            }
                   }
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Appends one character to buffer and returns buffer's new length. It also tracks
        /// currentLineData, the text since the timestamp last changed: when timestamp differs from
        /// previousTimestamp, it first sends previous timestamp, a dash and that text, e.g.
        /// "00:00:01-ab" when a T command has changed the timestamp and "c" arrives, leaving
        /// currentLineData as "c".
        /// </summary>
        private int addLine(string lineData)
        {
            buffer += lineData;
            // While previousTimestamp is empty it just takes the current timestamp, so nothing is
            // sent.
            if (previousTimestamp == "")
            {
                previousTimestamp = timestamp;
            }
            else
            {
                if (previousTimestamp != timestamp)
                {
                    string str = previousTimestamp + "-" + currentLineData;
                    previousTimestamp = timestamp;

                    sendToSocket(str);
                 
                    currentLineData = "";
                }
            }
            currentLineData += lineData;
            return buffer.Length;
        }

        // Test
        private void testSendingData()
        {
            // Connects the shared clientSocket and writes one fixed ASCII string;
            // clientSocketConnected is left unchanged.
            string str = "Hello World!";

            clientSocket.Connect("127.0.0.1", 8081);
            Byte[] sendBytes = Encoding.ASCII.GetBytes(str);

            serverStream = clientSocket.GetStream();
            serverStream.Write(sendBytes, 0, sendBytes.Length);
        }

        /// <summary>
        /// Plain accessors for the page, line and time state that procBridgeCmd and storeLine read
        /// and write.
        /// </summary>
        private int getPage()
        {
            return pageNo;
        }

        private void setPage(int pageNo)
        {
            this.pageNo = pageNo;
        }

        private int getLine()
        {
            return lineNo;
        }

        private void setLine(int line)
        {
            this.lineNo = line;
        }

        private string getXTime()
        {
            return xTime;
        }

        private void setLnPage(int value)
        {
            lnPage = value;
        }

        /// <summary>
        /// The Property values mirror page, line and time for display; the E command copies the
        /// current values into them.
        /// </summary>
        private void setPropertyLineNumber(int lineNumber)
        {
            this.lineNumberPro = lineNumber;
        }

        private void setPropertyLineTime(string lineTime)
        {
            this.lnTime = lineTime;
        }

        private void setPropertyPage(int pageNumber)
        {
            this.page = pageNumber;
        }

        private int getPropertyLineNumber()
        {
            return lineNumberPro;
        }

        private string getPropertyLineTime()
        {
            return lnTime;
        }

        private int getPropertyPage()
        {
            return page;
        }

        /// <summary>
        /// Stores the text and pushes it to textBlock; Dispatcher.Invoke is needed because the
        /// serial handler calls this off the UI thread, and it blocks until WriteData has run
        /// there.
        /// </summary>
        private void setPropertyLineText(string lineText)
        {
            this.lnText = lineText;
            Dispatcher.Invoke(() => WriteData(lineText));
        }

        private void WriteData(string text)
        {
            textBlock.Text = text;
        }

        private void setTimeStamp(string str)
        {
            this.timestamp = str;
        }

        private string getTimestamp()
        {
            return this.timestamp;
        }

        /// <summary>
        /// Keeps the number from bridgeXTime and its decimal string, which storeLine saves as
        /// xtime.
        /// </summary>
        private void setXTime(int time)
        {
            xTimestamp = time;
            xTime = time.ToString();
        }

        /// <summary>
        /// Takes one parameter character for the command in skipChar and returns 1 while more are
        /// expected, 0 when the command is complete. P takes 2 bytes, T 4, N and F 1, R 8; the
        /// character arriving after they are full returns 0 and is not kept. D acts at once, and E
        /// or an unlisted letter returns 0 on its first character.
        /// </summary>
        private int calcSkip(string currentChar)
        {
            int rtn = 0;
            if (currentChar == "255")
            {
                currentChar = " ";
            }
            int x = 0;

            // Code 3 marks the end of a G command.
            if (currentChar[0] == 3)
            {
                x = 1;
            }

            switch (skipChar)
            {
                case "P":
                    if (skipBuf.Length < 2)
                    {
                        skipBuf += currentChar;
                        rtn = 1;
                    }
                    break;
                case "T":
                    if (skipBuf.Length < 4)
                    {
                        skipBuf += currentChar;
                        rtn = 1;
                    }
                    break;
                case "N":
                case "F":
                    if (skipBuf.Length < 1)
                    {
                        skipBuf += currentChar;
                        rtn = 1;
                    }
                    break;
                
                // D deletes the last character of buffer; if buffer is already empty it clears
                // pending command letters, or else reopens the last stored line, restoring its
                // timestamp, page, line and text and deleting that text's last character.
                case "D":
                    int x1 = removeLines();
                    if (x1 < 0)
                    {
                        if (cmdBuff.Count > 0)
                        {
                            cmdBuff.Clear();
                        }
                        else if (docData.Count > 0)
                        {
                            DocumentData xData = docData[docData.Count - 1];
                            docData.RemoveAt(docData.Count - 1);

                            setTimeStamp(xData.timestamp);
                            setPage(xData.pagenum);
                            setLine(xData.linenum);

                            page = xData.pagenum;
                            string tempBuffer = xData.buffer;
                            setBuffer(tempBuffer);
                            removeLines();
                            setLnPage(xData.pagenum);
                            setPropertyLineTime(xData.timestamp);
                            setPropertyLineNumber(xData.linenum);
                        }
                    }
                    setPropertyLineText(plaintext());
                    break;

                // G holds two strings, each preceded by a byte giving its length; after the
                // second, characters keep being added until code 3 arrives. Example: bytes
                // 3,'a','b','c',2,'x','y',3 leave skipBuf as 3 abc 2 xy, and the final 3 returns
                // 0.
                case "G":
                    if ((x > 0) && gProcess > 1)
                    {
                        rtn = 0;
                        gProcess = 0;
                    }
                    else
                    {
                        if (gProcess < 1)
                        {

                            if (skipBuf.Length < 1)
                            {                              
                                    // The first byte is the length of the first string.
                                    skipLength = currentChar[0];                                
                            }
                            if (skipBuf.Length == skipLength)
                            {
                                skipLength = 0;
                                
                                    gProcess++;
                            }
                        }
                        else
                        {
                            if (skipLength < 1)
                            {
                                    // The byte after the first string gives the second string's
                                    // length, counted from the current end of skipBuf.
                                    skipLength = skipBuf.Length + currentChar[0];
                            }
                            if (skipBuf.Length == skipLength)
                            {
                               
                                gProcess++;
                            }
                        }
                        skipBuf += currentChar;
                        rtn = 1;
                    }
                    break;
                case "R":
                    if (skipBuf.Length < 8)
                    {
                        skipBuf += currentChar;
                        rtn = 1;
                    }
                    break;
                case "E":
                    break;
            }

            return rtn;
        }
        private void setBuffer(string buffer)
        {
            this.buffer = buffer;
        }
        /// <summary>
        /// Deletes the last character of buffer and returns the new length, or -1 when buffer was
        /// already empty; "abc" becomes "ab" and returns 2.
        /// </summary>
        private int removeLines()
        {
            int x = (buffer.Length - 1);
            string testTxt = "";

            if (buffer.Length < 1)
            {
                return -1;
            }

            if (x > 0)
            {
                testTxt = buffer.Substring(0, x);
            }

            buffer = testTxt;
            return x;

        }

        /// <summary>
        /// Applies the finished command in skipChar using skipBuf, then clears skipBuf, skipChar
        /// and skipLength so the next command starts fresh.
        /// </summary>
        private void procBridgeCmd()
        {
            string pge = "";
            int pgeval;
            bool commandFound = false;
            string pageHighByte = "";
            int pageHighValue;
            string timestring;
            int leftBracketCount;
            int x;
            int indx;
            int lineref;

            string strTemp = "";
            string strTemp2 = "";

            switch (skipChar)
            {
                case "P":
                    // Low byte first, then high: bytes 5 and 1 give page (1 << 8) + 5 = 261.
                    int n = Convert.ToInt32(skipBuf[0]);
                    pge = n.ToString();

                    n = Convert.ToInt32(skipBuf[1]);
                    pageHighByte = n.ToString();
                    pageHighValue = Convert.ToInt32(pageHighByte) << 8;
                    pgeval = pageHighValue + Convert.ToInt32(pge);
                    commandFound = (cmdBuff.IndexOf("P") > -1);
                    // Stores the pending line if this is the first command after text or P was
                    // already seen in this run.
                    if ((cmdBuff.Count < 1) | commandFound)
                    {
                        storeLine();
                    }

                    cmdBuff.Add("P");
                    pageNo = pgeval;
                    lineCount = 1;

                    setPage(pgeval);

                    if (refBuf < 1)
                    {
                        setLnPage(pgeval);
                    }
                    break;

                case "N":
                    // N carries a one-byte line number.
                    pgeval = Convert.ToInt32(skipBuf[0]);
                    commandFound = (cmdBuff.IndexOf("N") > -1);
                    if ((cmdBuff.Count < 1) | commandFound)
                    {
                        storeLine();
                    }
                    cmdBuff.Add("N");

                    setLine(pgeval);

                    if (refBuf < 1)
                    {
                        setPropertyLineNumber(pgeval);
                    }

                    break;
                case "F":
                    commandFound = (cmdBuff.IndexOf("F") > -1);
                    if ((cmdBuff.Count < 1) | commandFound)
                    {
                        storeLine();
                    }
                    cmdBuff.Add("F");                    
                    break;
                case "T":
                    // Four bytes become two-digit fields joined by colons; only the first eight
                    // characters, three fields, become timestamp, while bridgeXTime keeps a number
                    // from all four.
                    timestring = bridgeTimecode(skipBuf);
                    x = bridgeXTime(skipBuf);
                    setTimeStamp(timestring.Substring(0, 8));
                    setXTime(x);                  
                    if (refBuf < 1)
                    {
                        setPropertyLineTime(timestring.Substring(0, 8));
                    }
                    break;
                case "D":
                    break;
                case "K":
                    break;
                case "G":
                    // Unless the parameters contain {FILENAME}, each occurrence of the first
                    // string is replaced with the rest of skipBuf in every docData line;
                    // skipBuf[0] is the first string's length, and the second length byte at index
                    // length+1 is skipped.
                    if (skipBuf.IndexOf("{FILENAME}") < 0)
                    {
                        leftBracketCount = skipBuf[0];
                        strTemp = skipBuf.Substring(1, leftBracketCount);
                        strTemp2 = skipBuf.Substring(leftBracketCount + 2);
                        for (indx = 0; indx < docData.Count; indx++)
                        {
                            docData[indx].buffer = (docData[indx].buffer).Replace(strTemp, strTemp2);
                        }
                    }
                    break;
                case "R":
                    // The eight bytes form two four-byte times kept as numbers; setting refBuf
                    // starts the mode that E ends.
                    refbtime = bridgeXTime(skipBuf.Substring(0, 4));
                    refetime = bridgeXTime(skipBuf.Substring(4));
                    string reftime = "";
                    for (indx = 0; indx < 8; indx++)
                    {
                        if (indx < 1 | indx == 4)
                        {
                            reftime += " ";
                        }
                        else
                        {
                            reftime += ":";
                        }
                        int code = skipBuf[indx];
                        reftime += code.ToString();
                    }
                    refBuf = 1;
                    break;
                case "E":
                    // E stores the pending line when the line number is between 1 and 776,
                    // otherwise only shows it, then copies page, line and time into the Property
                    // values and leaves R mode.
                    lineref = getLine();
                    if (lineref > 0)
                    {
                        if (getLine() < 777)
                        {
                            storeLine();
                        }
                        else
                        {
                            setPropertyLineText(plaintext());
                        }
                    }
                    if (getPropertyPage() != getPage())
                    {
                        setPropertyPage(getPage());
                    }
                    if (getPropertyLineNumber() != getLine())
                    {
                        setPropertyLineNumber(getLine());
                    }
                    if (getPropertyLineTime() != getTimestamp())
                    {
                        setPropertyLineTime(getTimestamp());
                    }
                    refBuf = 0;
                    break;
                default:
                    break;
            }
            skipBuf = "";
            skipChar = "";
            skipLength = 0;
        }

        /// <summary>
        /// Formats each of four bytes as a two-digit decimal joined by colons, e.g. 1,2,3,4 gives
        /// "01:02:03:04"; any other length gives "00:00:00:00".
        /// </summary>
        private string bridgeTimecode(string timeBytes)
        {
            string rtn = "";
            if (timeBytes.Length != 4)
            {
                rtn = "00:00:00:00";
                return rtn;
            }

            string xx = "";
            for (int l = 0; l < timeBytes.Length; l++)
            {

                int x = skipBuf[l];
                xx = padThis(x.ToString(), 2);

                if (rtn.Length > 0)
                {
                    rtn += ":";
                }
                rtn += xx;
            }
            return rtn;
        }

        /// <summary>
        /// Weights up to four byte values by 360000, 6000, 100 and 1 and sums them; bytes 1,2,3,4
        /// give 372304.
        /// </summary>
        private int bridgeXTime(string timeBytes)
        {
            int rtn = 0;
            int[] timeCalc = new int[4] { 360000, 6000, 100, 1 };
            for (int l = 0; l < timeBytes.Length && l < timeCalc.Length; l++)
            {
                rtn += (timeBytes[l] * timeCalc[l]);
            }
            return rtn;
        }

        /// <summary>
        /// Left-pads with zeros to minSize: ("7", 2) gives "07"; longer input is returned as is.
        /// </summary>
        private string padThis(string n, int minSize)
        {
            string rtn = "";
            while (rtn.Length + n.Length < minSize)
            {
                rtn += "0";
            }
            return rtn + n;
        }

        private string byteToString(byte[] data)
        {
            int offset = 0;
            int length = data.Length;
            string rtn = "";
            while (offset < length)
            {
                rtn += Convert.ToChar(data[offset]).ToString();
                offset++;
            }
            return rtn;

        }


        /// <summary>
        /// Resets the UI and nulls the port only if Close left it closed, so the next button click
        /// opens it again.
        /// </summary>
        private void CloseComPort()
        {

            _serialPort.Close();
            if (!(_serialPort.IsOpen))
            {
                MessageBox.Show("Port is Closed for communication");
                label.Content = "COM Port Closed";
                label.Foreground = Brushes.Red;
                button.Content = "Open COM";

                _serialPort = null;
            }
        }

        /// <summary>
        /// Ends the pending line, with missing line and page numbers falling back to lineCount and
        /// page. Outside R mode the line goes to docData and the display is cleared; in R mode it
        /// goes to rplData, unless rplData is empty and the line number is 0, and lineCount
        /// advances.
        /// </summary>
        private void storeLine()
        {
            if (lineNo < 1)
            {
                lineNo = lineCount;
            }
            if (pageNo < 1)
            {
                pageNo = page;
            }

            if (refBuf < 1)
            {
                docData.Add(new DocumentData
                {
                    buffer = buffer,
                    timestamp = timestamp,
                    pagenum = pageNo,
                    linenum = lineNo,
                    xtime = xTime
                }
                );
                buffer = "";
                setPropertyLineText("");
            }
            else
            {
                if (rplData.Count < 1 && lineNo == 0)
                {
                    // exit
                }
                else
                {
                    rplData.Add(new DocumentData
                    {
                        buffer = buffer,
                        timestamp = timestamp,
                        pagenum = pageNo,
                        linenum = lineNo,
                        xtime = xTime
                    }
                    );
                }
                buffer = "";
                lineCount++;
                cmdBuff.Clear();
            }

        }
        /// <summary>
        /// Keeps only characters with codes 32 to 248, dropping control codes.
        /// </summary>
        private string plaintext()
        {
            string rtn = "";
            for (int l = 0; l < buffer.Length; l++)
            {
                int x = buffer[l];
                if (x > 31 && x < 249)
                {
                    rtn += Convert.ToChar(x).ToString();
                }
            }
            return rtn;
        }
        /// <summary>
        /// Lines stored while refBuf is set.
        /// </summary>
        private List<DocumentData> rplData = new List<DocumentData>();
        /// <summary>
        /// Lines stored outside R mode; D can pop the last one back into buffer, and G rewrites
        /// their text.
        /// </summary>
        private List<DocumentData> docData = new List<DocumentData>();

        // To send to Socket
        private void sendToSocket(string stream)
        {
            // Connects on first use only; later calls write to the same connection.
            if (!this.clientSocketConnected) 
            {
                clientSocket.Connect("127.0.0.1", 8081);

                // Prevent multiple socket connections
                this.clientSocketConnected = true;
            }

            // Encoding.ASCII turns characters above code 127 into '?'.
            Byte[] sendBytes = Encoding.ASCII.GetBytes(stream);

            serverStream = clientSocket.GetStream();

            // A socket error propagates to data_recieved, which logs it and drops the rest of that
            // read.
            serverStream.Write(sendBytes, 0, sendBytes.Length);

            serverStream.Flush();
        }
        
    }
}
