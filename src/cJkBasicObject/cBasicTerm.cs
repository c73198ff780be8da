using System;
using cJKBasicKey;

namespace cJkBasicObject
{
    /// <summary>The base of a stage (cJkProces): its type, read as a number or as one of the type enums.</summary>
    [Serializable]
    public class cBasicTerm
    {
        // The stage type as stored in Sche_Phase.proctype.
        public int Type;

        public int pStype { get { return Type; } set { Type = value; } }
        public cProceType ProceType { get { return (cProceType)Type; } set { Type = (int)value; } }
        public cEnumProcessType mProType { get { return (cEnumProcessType)Type; } }
        public ProjKeyType ProcesKey { get { return (ProjKeyType)Type; } }
        public seldaNiaClassAlly.EngineWorkState __n9ba8e90e2376b82eff7294a5() { return (seldaNiaClassAlly.EngineWorkState)Type; }
        public void ᜀ(ᜊ t) { Type = (int)t; }
        public void ChangeProceType(cProceType t) { ProceType = t; }
    }
}
