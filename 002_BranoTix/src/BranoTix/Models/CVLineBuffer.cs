/*
 * Holds one line of text; GetCVLineBuffer returns the object passed in, not this instance.
 */
namespace BranoTix.Models
{
    public class CVLineBuffer
    {
        public string lineText;
        
        public void SetCVLineBuffer(string lineText)
        {           
            this.lineText = lineText;
        }
        public CVLineBuffer GetCVLineBuffer(CVLineBuffer currentLineObj)
        {
            return currentLineObj;
        }
    }
}
