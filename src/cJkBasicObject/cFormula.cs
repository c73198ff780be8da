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
            cFormula copy = (cFormula)MemberwiseClone();
            if (bNew)
            {
                copy.ChildNum = 0;
                copy.vSign = 1;
            }
            return copy;
        }

        public int ᜄ() => ChildNum;
        public string ᜀ() => ref_Expre;
        public void ᜈ(string value) { ref_Expre = value; }
        public string ᜉ() => Express;
        public void ᜁ(string value) { Express = value; }
        public int ᜍ() => DigitalLen;
        public void ᜁ(int value) { DigitalLen = value; }
        public double __nb90eea43b1018d208bd0d121() => vModulus;
        public void ᜃ(double value) { vModulus = value; }
        public int ᜌ() => vOrder;
        public string __n6235e2d6b703075f237d6e78() => Mark;
        public void ᜀ(string value) { Mark = value; }
        public int ᜐ() => ParenID;
        public int __n9ba8e90e2376b82eff7294a5() => FloorID;
        public void ᜃ(int value) { FloorID = value; }
        public bool __ndaa8f60f065c43639695d66b() => IsConfirm;
        public bool ᜈ() => IsPanel;
        public void ᜃ(bool value) { IsPanel = value; }
        public bool ᜋ() => IsNote;
        public int ᜁ() => uType;
        public string ᜂ() => FormulaPPosition;
        public void ᜂ(int value) { vSign = value; }
        public string __n8e460346e8391531988bbcb9() => FormulaVoucher;
        public string ᜊ() => TermID;
        public int ᜑ() => vBackColor;
        public void ᜅ(int value) { vBackColor = value; }
    }
}
