namespace BranoTix.Models
{
    /*
     * This class is used to captute timestamp of a particular timestamp line 
     */
    public class RenderedTimestamps
    {
        /// <summary>
        /// Timestamp of a line rendered in UI
        /// </summary>
        public string Timestamp { get; set; }

        /// <summary>
        /// Line Order from 1 to n after being rendered in UI
        /// </summary>
        public int IndexNo { get; set; }
    }
}
