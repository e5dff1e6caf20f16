namespace BranoTix.StructAndEnum
{
    #region Structure
    /*
     * This structure is used to save ports details in structure
     */
    public struct PortSettings
    {
        public string name;
        public PortSide pSide;
        public PortType pType;
        public bool isMain;
    }
    #endregion

    #region Enum
    /// <summary>
    /// Define port type
    /// </summary>
    public enum PortType
    {
        /// <summary>
        /// The values are distinct bits (1, 2, 4), so they can be OR-ed together. There is no 0
        /// member, so a default PortSettings holds an unnamed pType.
        /// </summary>
        PortReal = 1,
        PortVirtual = 2,
        PortShared = 4,
    }

    /// <summary>
    /// Define port Direction
    /// </summary>
    public enum PortSide
    {
        PortInput,
        PortOutput
    }

    /// <summary>
    /// Protocol Types
    /// </summary>
    public enum TranscriptionProtocol
    {
        Bridge,
        CaseView,
        BridgeAlternate
    }
    #endregion        
}
