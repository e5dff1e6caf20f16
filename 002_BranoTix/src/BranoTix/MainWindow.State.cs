/*
 * Declares the state that every part of MainWindow shares: parsing tables, serial-port settings,
 * the logger and accounts, connection and session flags, stream counters, and the streaming
 * variables. There is one such table for each protocol: GetSkipCharCount tests Commands for Bridge
 * commands, and the CaseView byte tables hold the CaseView line markers. GenerateLocalUIBridgeData
 * restores most of the streaming variables from a saved RtdLocalVariables. Some fields start at
 * non-zero values, such as -1 for an index not yet set, true for first-line flags and 1 for page
 * and line numbering, and a reset has to set those same values again.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Web.Script.Serialization;
using Fleck;
using log4net;
using BranoTix.Models;
using BranoTix.MVVM.ViewModel;
using Socket = Quobject.SocketIoClientDotNet.Client.Socket;

namespace BranoTix
{
    /// <summary>
    /// State of the MainWindow: settings, connections and the streaming variables that RtdLocalVariables saves.
    /// </summary>
    public partial class MainWindow
    {
        #region Constants and fixed settings

        /// <summary>
        /// Bridge command letters (STX, letter, arguments, ETX) that the streaming code reads itself
        /// </summary>
        private static readonly int[] Commands = { 'D', 'E', 'F', 'N', 'P', 'R', 'T' };

        /// <summary>
        /// Single characters that make no line on their own
        /// </summary>
        private static readonly char[] Characters = { ' ', '-' };

        /// <summary>
        /// String forms of the two characters in Characters, a space and a hyphen.
        /// </summary>
        private static readonly string[] FilterCharacters = { " ", "-" };

        /// <summary>
        /// Bridge text that is never streamed (the writer's file name field)
        /// </summary>
        private const string _bridgeFilterString = "{FILENAME}";

        /// <summary>
        /// Symbols rendered beside the characters isAlphabet accepts
        /// </summary>
        private static readonly char[] symbolsToRender = { '%', '=', '<', '>', '[', ']', '|', '\\', '\u2019' };

        /// <summary>
        /// CaseView bytes that start a new line set (162(&lt;), 126) and that end a line alone (13 CR)
        /// </summary>
        private static readonly int[] CvNewLineSetStartChars = { 162, 126 };
        private static readonly int[] CvNewLineSetEndChars = { 13 };

        /// <summary>
        /// Serial line speed, and a read buffer of 64 KiB (65536 bytes).
        /// </summary>
        private const int BaudRate = 38400;
        private const int ReadBufferSize = 65536;

        /// <summary>
        /// The Eltima pair is COM40 (read here) and COM41 (written by the CAT software)
        /// </summary>
        private const string _serviceName = "COM";
        /// <summary>
        /// Holds only the port number; the "COM" prefix is _serviceName. It is not const, so it can
        /// change at run time.
        /// </summary>
        private int _InputPort = 40;

        #endregion

        #region Statics

        /// <summary>
        /// A single logger, named after MainWindow, serves all the partial parts.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(MainWindow));

        /// <summary>
        /// The dev-mode switch of App.config: dev addresses and the dev account
        /// </summary>
        public static bool IsDevMode => Convert.ToBoolean(ConfigurationManager.AppSettings["IsDevMode"]);

        /// <summary>
        /// Static, so every MainWindow instance shares the same accounts; each starts as an empty
        /// Account.
        /// </summary>
        public static Account DevAccount { get; set; } = new Account();
        public static Account ProductionAccount { get; set; } = new Account();
        public static bool IsActivationRemoved { get; set; }

        #endregion

        #region Connections and session

        /// <summary>
        /// Reads App.config on every access. A missing IsDevMode key gives false, and text that is
        /// not a boolean throws FormatException.
        /// </summary>
        private bool _isDevMode => IsDevMode;
        private AttendeeViewModel _attendeeViewModel;
        private List<PraticipantsList> currentSessionUsers = new List<PraticipantsList>();
        private List<LocalUser> localUsers = new List<LocalUser>();
        /// <summary>
        /// The Socket.IO client type, given this alias in the using directives, not
        /// System.Net.Sockets.Socket.
        /// </summary>
        private Socket socket;
        private PeerData peerData;
        /// <summary>
        /// RemoveBridgeLine emits to the server only when socket is non-null and this flag is set.
        /// </summary>
        private bool _clientSocketConnected;
        private bool _isDisconnectButtonClicked;
        private bool isAssignedSessionId;
        private bool isPeerConnectionSend;
        private bool isNetConnection;
        /// <summary>
        /// Both attempt counters start at 1, not 0.
        /// </summary>
        private int _connectAttempt = 1;
        private int _previousConnectAttempt = 1;
        private string _sessionId = string.Empty;
        private string _meetId = string.Empty;
        private string _domain = string.Empty;
        private string ipAddress = string.Empty;
        private string windowsName = string.Empty;
        private string exportCode = string.Empty;
        /// <summary>
        /// The Fleck server for local viewers. SendUpdatedObject locks allSockets and sends JSON
        /// made by objJavaScriptSerializer.
        /// </summary>
        private WebSocketServer localServer;
        private List<IWebSocketConnection> allSockets = new List<IWebSocketConnection>();
        private JavaScriptSerializer objJavaScriptSerializer = new JavaScriptSerializer();
        private string Password = string.Empty;
        private bool isLocalSession;
        /// <summary>
        /// Sent to viewers as text in updateLines, and restored from the saved session.
        /// </summary>
        private int LocalSessionId;
        private bool isSessionRestored;
        /// <summary>
        /// Starts at 28800 seconds, which is eight hours.
        /// </summary>
        private int seconds = 28800;

        #endregion

        #region COM ports

        private SerialPort _serialPort;
        private List<StructAndEnum.PortSettings> _myPortBdl = new List<StructAndEnum.PortSettings>();
        private List<string> _bundleOut = new List<string>();
        private List<string> _realPorts = new List<string>();
        private string _comIn = string.Empty;
        private string _comOut = string.Empty;
        /// <summary>
        /// A read-only alias of _comOut.
        /// </summary>
        private string _outputPort => _comOut;
        private string _myBundleName = string.Empty;
        private string _currentlyUsedBundle = string.Empty;
        private bool _connectedToEltima;
        private int _connectionAttemptCount;
        private bool _deleteBundle;

        #endregion

        #region Stream files and counters

        private FileStream _fs;
        private bool _fileCreated;
        private string streamLogFilePath = string.Empty;
        private bool isStreamLogFileCreate;
        /// <summary>
        /// Byte totals and the deletion count are restored with the session.
        /// </summary>
        private int _totalBytes;
        private string _receivedKb = string.Empty;
        private int deleteCount;
        private int slashBCount;
        private bool isLiveDataStreaming;

        #endregion

        #region Streaming variables (saved in RtdLocalVariables)

        /// <summary>
        /// Bridge is the default, matching the TranscriptionProtocol setting's default;
        /// IsBridgeStreaming goes to viewers as isBridge.
        /// </summary>
        private string _transcriptionProtocol = "Bridge";
        private bool isBridgeFile = true;
        private bool IsBridgeStreaming = true;
        private bool isFileTypeSet;
        private int firstExecutionCout;

        private string _timestamp = string.Empty;
        private string _previousTimestamp = string.Empty;
        private string _currentTimestamp = string.Empty;
        private int _timestampRecorded;
        private bool isTsRecorded;
        private bool _useIncrementedHour;
        private string _incrementedHour = string.Empty;
        private bool _useUpdatedMinute;
        private string _previousMinute = string.Empty;
        private int tCount;

        private int _pageNo;
        private int _lineNo;
        private int _previousLineNo;
        private int _lineId;
        /// <summary>
        /// Starts at -1.
        /// </summary>
        private int _listCount = -1;
        private string _commandCode = string.Empty;
        private string _commandCodesData = string.Empty;
        private List<byte> _commandCodesByte = new List<byte>();
        private char _previousChar;
        private byte _previousByte;

        private StringBuilder _lineData = new StringBuilder();
        private StringBuilder _incommingData = new StringBuilder();
        private StringBuilder tempData = new StringBuilder();
        private StringBuilder _reporterNames = new StringBuilder();
        private bool _defineJobFlag;

        /// <summary>
        /// Starts true; a reset must set it back to true, not false.
        /// </summary>
        private bool _bridgeFirstLineFlag = true;
        private bool isLineContainsChar;
        private bool _startLineRecording;
        private int _endLineFlagCounter;
        private bool _replaceCurrentLine;
        private bool _skipCharNew;
        private bool isRecordData;
        private bool isNewLine;
        private bool _isNewLineWithSameTimestamp;
        private bool _isNewLineWithSameTimestampDummy;
        private bool _isNewLineBasedOnLineNo;
        private bool _isSkipSingleCharInPreviousLine;
        private string _deletedLineTimestamp = string.Empty;
        private int _sameTimestampDeleteManyTimes;

        private bool _startLineReplace;
        private string _replaceStartTimestamp = string.Empty;
        private string _replaceEndTimestamp = string.Empty;
        private string _replacementText = string.Empty;
        private int _replaceTimestampRecorded;
        private string _replacedStartTimestamp = string.Empty;
        private string _replacedEndTimestamp = string.Empty;
        private string _currentLineReplacedTimestamp = string.Empty;
        private bool resumeRecording;
        private string timestampWhenReplaceRecieved = string.Empty;
        private bool _skipFlagAfterReplaceEnd;
        private bool replace_But_Add;
        private bool isLineInsertInBetween;
        private bool _isLiveLineReplace;
        private bool isAllowSymbol;
        private bool isReplacementDataCollecting;
        private int replaceLineTSCount;
        private int repBufLineCount;
        private bool deleteInBetweenLine;
        private bool isLineDeleted;
        private List<int> deletedLineIndexes = new List<int>();
        private int deleteLineCount;
        private int replaceEndIndex = -1;
        private int totalLinesDeletedCount;
        private bool afterDeleteBetweenLineIncrementIndexFlag;
        private int afterDeleteBetweenLineIncrementIndexCount;

        /// <summary>
        /// Committed Bridge lines in order, each with its LineId. The replace lookups search them
        /// by timestamp, and the first line whose time is not before a given timestamp can be found
        /// by parsing. replaceBufferList holds the lines of a replace while they are collected.
        /// </summary>
        private List<LineBuffer> lineBufferList = new List<LineBuffer>();
        private List<LineBuffer> replaceBufferList = new List<LineBuffer>();
        /// <summary>
        /// After a restore, holds the lineBufferList entries followed by the cvLineBufferList
        /// texts. ReplaceLineInBufferList writes to it at the lineBufferList index.
        /// </summary>
        private List<LineData> lData = new List<LineData>();
        /// <summary>
        /// ReplaceAddNewLine adds one entry, keyed by LineId, for each line it appends.
        /// </summary>
        private List<RenderedTimestamps> timestamps = new List<RenderedTimestamps>();
        private List<string> yetToSend = new List<string>();

        /// <summary>
        /// The viewers' copy of the lines, labelled pageNumber / lineNumber for the next line
        /// </summary>
        private List<QuavaRioUILine> QuavaRioUILine = new List<QuavaRioUILine>();
        private int pageNumber = 1;
        private int lineNumber = 1;

        private List<CVLineBuffer> cvLineBufferList = new List<CVLineBuffer>();
        private bool startRecording;
        private int cvNewLineRecCnt;
        /// <summary>
        /// -1 until a CaseView line is chosen for replacement.
        /// </summary>
        private int cvLineReplaceIndex = -1;
        private int newLineRecievedIndex;
        private int newLineRecievedCount;
        private int newLineCharCount;
        /// <summary>
        /// Starts at 6, not 0.
        /// </summary>
        private int newLineCharSetCount = 6;
        private bool isOnlyOneCharDefineNewLine;
        /// <summary>
        /// Starts true, so the first CaseView line is handled as a first line.
        /// </summary>
        private bool isCvFirstLine = true;
        private bool isCVNewLineCharIdentify;
        private bool isPreviousCharIsBackspace;
        private bool _considerNewLine;
        private bool _ignoreCharFlag;
        private int _ignoreCharCount;
        private bool _plainTextFileFlag;
        private int flagCount;
        private int counter;
        private bool _isDeleteCaseViewLine;
        private bool _isCurrentlyRemoved;
        private bool _deleteLineInCachedFile;
        private bool _isPreviousLineBackspace;
        private int _previousBackspaceCounter;
        private bool _isNewFlagAndCharOccur;

        #endregion
    }
}
