/*
 * Holds one quantity formula row as public fields with getters and setters. Its only logic is
 * GetData, which copies the row.
 */
namespace cJkBasicObject
{
    /// <summary>A quantity formula row of a node (Data_Formulas): name, expression, digits, amount, modulus, order and stage.</summary>
    [System.Serializable]
    public class cFormula
    {
        public int ChildNum = 0;
        public string ref_Expre = "";
        public string Express = "";
        public int DigitalLen = 0;
        public double actualValue = 0;
        /// <summary>
        /// Defaults to 1, and IsPanel defaults to true; every other number starts at 0 and every
        /// string empty.
        /// </summary>
        public double vModulus = 1;
        public int vOrder = 0;
        public string Mark = "";
        public int ParenID = 0;
        public int FloorID = 0;
        public bool IsConfirm = false;
        public bool IsPanel = true;
        public bool IsNote = false;
        public int uType = 0;
        public string FormulaPPosition = "";
        public string FormulaVoucher = "";
        public string TermID = "";
        public string PrintText = "";
        public int vBackColor = 0;
        public int vSign = 0;

        public cFormula GetData(bool bNew)
        {
            // MemberwiseClone copies every field. All of them are numbers, flags or strings, so
            // the copy shares nothing changeable with the original.
            cFormula copy = (cFormula)MemberwiseClone();
            // For a new row the copy gets ChildNum 0 and vSign 1; otherwise it equals the source.
            if (bNew)
            {
                copy.ChildNum = 0;
                copy.vSign = 1;
            }
            return copy;
        }

        public int GetChildNum() => ChildNum;
        public string GetRef_Expre() => ref_Expre;
        public void SetRef_Expre(string value) { ref_Expre = value; }
        public string GetExpress() => Express;
        public void SetExpress(string value) { Express = value; }
        public int GetDigitalLen() => DigitalLen;
        public void SetDigitalLen(int value) { DigitalLen = value; }
        public double GetModulus() => vModulus;
        public void SetModulus(double value) { vModulus = value; }
        public int GetOrder() => vOrder;
        public string GetMark() => Mark;
        public void SetMark(string value) { Mark = value; }
        public int GetParenID() => ParenID;
        public int GetFloorID() => FloorID;
        public void SetFloorID(int value) { FloorID = value; }
        public bool GetIsConfirm() => IsConfirm;
        public bool GetIsPanel() => IsPanel;
        public void SetIsPanel(bool value) { IsPanel = value; }
        public bool GetIsNote() => IsNote;
        /// <summary>
        /// ᜁ returns uType.
        /// </summary>
        public int ᜁ() => uType;
        public string GetFormulaPPosition() => FormulaPPosition;
        public void SetSign(int value) { vSign = value; }
        public string GetFormulaVoucher() => FormulaVoucher;
        public string GetTermID() => TermID;
        public int GetBackColor() => vBackColor;
        public void SetBackColor(int value) { vBackColor = value; }
    }
}
