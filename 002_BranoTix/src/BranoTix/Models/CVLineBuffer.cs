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
            CVLineBuffer objCVLine = new CVLineBuffer();
            objCVLine = currentLineObj;
            return currentLineObj;
        }
    }
}
