/*
 * Keeps a fee table's items in gFareItems, keyed by item code, with many aliases over that one
 * dictionary and over gPFDict. AddFareItem assigns codes, and lookups go by code, fee code or
 * expression code. ReformatExprs tokenizes expressions against those lookups, and IsReferTo,
 * GetCurItem and __calculateFaresOrder build on its parts. ReCountChildRate links summary parents;
 * ResetCalID then copies each item's OrderLevel and counts its parent depth, so the ordering has
 * to run first. Node expressions live on their items in FareExpres, stored by AddFareExpress and
 * found by GetFareExpress.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace cJkBasicObject
{
    /// <summary>A fee table: its items, parameter dictionary, resource tax rates, node expressions and the expression tokenizer.</summary>
    [System.Serializable]
    public class cFareTab
    {
        /// <summary>
        /// Characters that end a bare name in ReformatExprs and that may not appear inside a
        /// bracketed name. Each non-blank one met on its own becomes a one-character operator part.
        /// </summary>
        private const string NameStops = "+-*/^(),=<>[]{}%;!&| \t\r\n";
        public string mID = null;
        public string mTabName = "";
        public string mSuitArea = "";
        public string PathName = "";
        public string gProvinceName = "";
        public string gMFarePrint = "";
        public string FareTabXml = "";
        public bool IsConvert = false;
        public bool IsEntity = false;
        public bool NoExpres = false;
        public bool KeepBase = false;
        public int ChangeState = 1;
        // The fee areas (sorts "a", "c", ...) that the table's items use: 1 when one area, 2 for bill and project items.
        public int Mode => gFareItems == null ? 0 : gFareItems.Values.Where(a => a != null && !a.p_Disable && !string.IsNullOrEmpty(a.Sort)).Select(a => a.Sort.ToLower()).Distinct().Count();
        /// <summary>
        /// Highest numeric item code seen by AddFareItem; an item added without a code gets the
        /// next free number above it.
        /// </summary>
        public int gItemEntityFarMaxiD = 0;
        public int i_SerialID = 0;
        public double Factor = 0;
        public double ExpValue = 0;
        public string LogInfo = "";
        public Dictionary<string, cFareItem> gFareItems = null;
        public Dictionary<string, cFDictionary> gPFDict = null;
        public Dictionary<string, cFareExpre> ResouceTax = null;
        public cFDictionary m_Dictionary = null;
        public List<cFareItem> QuotaItems = null;

        // items
        public Dictionary<string, cFareItem> cfItems { get { return gFareItems; } set { gFareItems = value; } }
        /// <summary>
        /// All the properties and methods down to setAllFare and SetFareItems read and write
        /// gFareItems itself, so assigning through any one replaces the dictionary seen by all.
        /// </summary>
        public Dictionary<string, cFareItem> infos { get { return gFareItems; } set { gFareItems = value; } }
        public Dictionary<string, cFareItem> m_FareItems { get { return gFareItems; } set { gFareItems = value; } }
        public Dictionary<string, cFareItem> FareItems { get { return gFareItems; } set { gFareItems = value; } }
        public Dictionary<string, cFareItem> FareSets { get { return gFareItems; } set { gFareItems = value; } }
        public Dictionary<string, cFareItem> Ltermconer { get { return gFareItems; } set { gFareItems = value; } }
        public Dictionary<string, cFareItem> GetItems() => gFareItems;
        public Dictionary<string, cFareItem> GetFareItems() => gFareItems;
        public Dictionary<string, cFareItem> DefFees() => gFareItems;
        public Dictionary<string, cFareItem> getAllFare() => gFareItems;
        public void setAllFare(Dictionary<string, cFareItem> value) { gFareItems = value; }
        public void SetFareItems(Dictionary<string, cFareItem> value) { gFareItems = value; }
        public List<cFareItem> GetQuotaItems() => QuotaItems;

        // dictionary and other table values
        public Dictionary<string, cFDictionary> fFareItems { get { return gPFDict; } set { gPFDict = value; } }
        /// <summary>
        /// fFareItems, pFareItems and GetPFDict all return gPFDict, the parameter dictionary, not
        /// the fee items.
        /// </summary>
        public Dictionary<string, cFDictionary> pFareItems { get { return gPFDict; } set { gPFDict = value; } }
        public Dictionary<string, cFDictionary> GetPFDict() => gPFDict;
        public string GetID() => mID;
        public void SetID(string value) { mID = value; }
        public string GetTabName() => mTabName;
        /// <summary>
        /// Any nonzero ChangeState reads as changed, and setting stores 1 or 0; the ᜃ pair below
        /// does the same.
        /// </summary>
        public bool Changed { get { return ChangeState != 0; } set { ChangeState = value ? 1 : 0; } }
        public bool ᜃ() => ChangeState != 0;
        public void ᜃ(bool value) { ChangeState = value ? 1 : 0; }
        public bool GetNoExpres() => NoExpres;
        public string GetLogInfo() => LogInfo;
        public void SetLogInfo(string value) { LogInfo = value; }
        /// <summary>
        /// Recounted from the items on every call, since Mode is computed, not stored.
        /// </summary>
        public int GetFareArea() => Mode;
        public bool KeepFareBase() => KeepBase;
        public void SetExpValue(double value) { ExpValue = value; }

        /// <summary>Adds an item under its ID; an item without ID gets the next free number.</summary>
        public void AddFareItem(cFareItem item)
        {
            // A null item is ignored without error.
            if (item == null)
            {
                return;
            }
            // Created on first use, so a table loaded without items can still take them.
            if (gFareItems == null)
            {
                gFareItems = new Dictionary<string, cFareItem>();
            }
            int n;
            // Auto-numbering raises the counter until the code is free. With the counter at 5 and
            // "6" already a key, the item gets "7" and the counter stays at 7.
            if (string.IsNullOrEmpty(item.ItemCode))
            {
                do
                {
                    item.ItemCode = (++gItemEntityFarMaxiD).ToString();
                }
                while (gFareItems.ContainsKey(item.ItemCode));
            }
            else if (int.TryParse(item.ItemCode, out n) && n > gItemEntityFarMaxiD)
            {
                // A numeric code above the counter lifts it, so after adding "12" the next blank
                // item gets "13". Non-numeric codes leave the counter alone.
                gItemEntityFarMaxiD = n;
            }
            // With a duplicate code the first item stays and the new one is dropped silently. An
            // auto-numbered item always reaches this point with a free code.
            if (!gFareItems.ContainsKey(item.ItemCode))
            {
                gFareItems.Add(item.ItemCode, item);
            }
        }

        public void ᜈ(cFareItem item) { AddFareItem(item); }

        /// <summary>The item with this ID, else the one with this fee code or expression code.</summary>
        public cFareItem GetFareItem(string sID)
        {
            cFareItem item;
            // An empty code or a table without items gives null.
            if (string.IsNullOrEmpty(sID) || gFareItems == null)
            {
                return null;
            }
            // The direct key lookup returns the item even when it is disabled; only the fallback
            // below skips disabled items.
            if (gFareItems.TryGetValue(sID, out item))
            {
                return item;
            }
            // Matches ItemName or PinYin ignoring case and returns the first hit in the
            // dictionary's enumeration order.
            return gFareItems.Values.FirstOrDefault(a => a != null && !a.p_Disable && (string.Compare(a.ItemName, sID, true) == 0 || string.Compare(a.PinYin, sID, true) == 0));
        }

        public cFareItem GetNameFareItem(string sID) => GetFareItem(sID);
        public cFareItem GetAppFareItem(string sID) => GetFareItem(sID);
        /// <summary>
        /// Tries the fee-code search of ᜁ first, which also finds disabled items, then falls back
        /// to GetFareItem's key, fee-code and expression-code lookup.
        /// </summary>
        public cFareItem GetFareByCode(string sFCode) => ᜁ(sFCode, "FCODE") ?? GetFareItem(sFCode);

        /// <summary>The node whose expressions a node takes: itself when the table holds expressions for it, else the root "Ba".</summary>
        public string GetParent(string sPartID) => gFareItems != null && gFareItems.Values.Any(a => a.ᜄ(sPartID) != null) ? sPartID : "Ba";

        /// <summary>The item whose expression code (variable name) is this, a "sort:" prefix dropped.</summary>
        public cFareItem GetFareItemByName(string sCode)
        {
            if (string.IsNullOrEmpty(sCode) || gFareItems == null)
            {
                return null;
            }
            // Only a colon after at least one character counts as a sort prefix: "c:A1" looks up
            // "A1", while ":A1" is looked up whole. The sort itself is ignored here, so an item of
            // any sort matches.
            int i = sCode.IndexOf(':');
            string code = i > 0 ? sCode.Substring(i + 1) : sCode;
            return gFareItems.Values.FirstOrDefault(a => a != null && !a.p_Disable && string.Compare(a.PinYin, code, true) == 0);
        }

        /// <summary>
        /// Same lookup as GetFareItemByName.
        /// </summary>
        public cFareItem ᜂ(string sCode) => GetFareItemByName(sCode);

        /// <summary>The item whose field ("SWBSID" display code, "FCODE" fee code, else expression code) has this value.</summary>
        public cFareItem ᜁ(string sValue, string sField)
        {
            // The field name is upper-cased first, so "fcode" works too. A null or unknown field
            // falls to the expression-code lookup.
            switch ((sField ?? "").ToUpper())
            {
                case "SWBSID":
                    // Display codes compare exactly, case included, and disabled items are not
                    // skipped. A table without items gives null here and in the FCODE case.
                    return gFareItems?.Values.FirstOrDefault(a => a != null && a.ItemShowName == sValue);
                case "FCODE":
                    // Fee codes compare ignoring case, and disabled items are still found.
                    return gFareItems?.Values.FirstOrDefault(a => a != null && string.Compare(a.ItemName, sValue, true) == 0);
                default:
                    return GetFareItemByName(sValue);
            }
        }

        /// <summary>The kind of the item with this expression code, 0 when none.</summary>
        public int ᜄ(string sCode)
        {
            // GetFareItemByName does not find disabled items, so they also give 0.
            cFareItem item = GetFareItemByName(sCode);
            return item == null ? 0 : item.ItemKind;
        }

        /// <summary>The items that an expression code refers to on a pass of the given sort; null when none.</summary>
        public List<cFareItem> GetCurItem(string sCode, string sSort)
        {
            if (string.IsNullOrEmpty(sCode) || gFareItems == null)
            {
                return null;
            }
            // A sort prefix in the code overrides the sSort argument: "c:A1" searches for "A1" on
            // sort "c", whatever sort was passed.
            int i = sCode.IndexOf(':');
            if (i > 0)
            {
                sSort = sCode.Substring(0, i);
                sCode = sCode.Substring(i + 1);
            }
            List<cFareItem> list = gFareItems.Values.Where(a => a != null && !a.p_Disable && string.Compare(a.PinYin, sCode, true) == 0
                && (Mode != 0 || string.Compare(a.Sort, sSort, true) == 0)).ToList();
            // An empty result becomes null, so callers test for null rather than for an empty
            // list.
            return list.Count == 0 ? null : list;
        }

        /// <summary>Whether the parts refer to the item with this expression code on a pass of the given sort.</summary>
        public bool IsReferTo(List<FormatExpre> parts, string sCode, string sSort)
        {
            // Null parts or an empty code mean no reference.
            if (parts == null || string.IsNullOrEmpty(sCode))
            {
                return false;
            }
            foreach (FormatExpre part in parts)
            {
                // Only fee-item parts (type 3) can refer; numbers, operators and variables are
                // skipped.
                if (part.exType != 3)
                {
                    continue;
                }
                // A part whose dependency scope holds an item with this expression code refers to
                // it, whatever the sort.
                if (part.GetDepScope() != null && part.GetDepScope().Any(a => string.Compare(a.PinYin, sCode, true) == 0))
                {
                    return true;
                }
                int i = part.exCode.IndexOf(':');
                // A part naming another sort is skipped, and a part without a prefix matches on
                // any sort. Example: part "c:A1" with sCode "A1" gives true on sort "c" and is
                // skipped on sort "a".
                if (i > 0 && string.Compare(part.exCode.Substring(0, i), sSort, true) != 0)
                {
                    continue;
                }
                if (string.Compare(i > 0 ? part.exCode.Substring(i + 1) : part.exCode, sCode, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits a fee expression into parts: numbers (1), operators and function names (0), fee-item codes (3: "{A1}",
        /// or a name or "[name]" that is an item's expression code, "c:A1" naming the sort) and variables (2: other names).
        /// </summary>
        public List<FormatExpre> ReformatExprs(string sExpress, bool bCheck)
        {
            if (string.IsNullOrEmpty(sExpress))
            {
                // Empty or null text gives null, not an empty list.
                return null;
            }
            // Example: "{A1}*0.5" gives a fee-item part A1, the operator "*" and the number "0.5".
            List<FormatExpre> parts = new List<FormatExpre>();
            int i = 0, n = sExpress.Length;
            while (i < n)
            {
                char c = sExpress[i];
                int j = i + 1;
                // "[", "<" and "{" may open a bracketed name. close is the first matching "]", ">"
                // or "}" after the opener, or -1 for any other character.
                int k = "[<{".IndexOf(c);
                int close = k >= 0 ? sExpress.IndexOf("]>}"[k], j) : -1;
                // Blanks between tokens are dropped and produce no part.
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                // A bracketed name is taken only when the closer follows with at least one
                // character between and none of those is a stop character. "{}" and "[A 1]" fall
                // through, and the opener becomes an operator part.
                if (close > j && sExpress.Substring(j, close - j).IndexOfAny(NameStops.ToCharArray()) < 0)
                {
                    string sName = sExpress.Substring(j, close - j);
                    // "{...}" is always a fee-item part. "[...]" and "<...>" are one only when an
                    // item has that expression code; otherwise they are variables. The part gets
                    // the bare name and the source text with its brackets.
                    parts.Add(new FormatExpre(c == '{' || GetFareItemByName(sName) != null ? 3 : 2, sName, sExpress.Substring(i, close - i + 1)));
                    i = close + 1;
                    continue;
                }
                // A run of digits and dots is one number part as written, e.g. "0.5". A following
                // letter starts a new token, so "2A" gives "2" and "A".
                if (char.IsDigit(c) || c == '.')
                {
                    while (j < n && (char.IsDigit(sExpress[j]) || sExpress[j] == '.'))
                    {
                        j++;
                    }
                    parts.Add(new FormatExpre(1, "", sExpress.Substring(i, j - i)));
                }
                else if (NameStops.IndexOf(c) < 0)
                {
                    // A name runs to the next stop character. ":" is not one, so "c:A1" stays one
                    // token and GetFareItemByName later drops its prefix.
                    while (j < n && NameStops.IndexOf(sExpress[j]) < 0)
                    {
                        j++;
                    }
                    string sName = sExpress.Substring(i, j - i);
                    int m = j;
                    while (m < n && char.IsWhiteSpace(sExpress[m]))
                    {
                        m++;
                    }
                    // A name followed, after any blanks, by "(" is a function name: "max (B,2)"
                    // gives the operator part "max", then "(", "B", ",", "2" and ")".
                    if (m < n && sExpress[m] == '(')
                    {
                        parts.Add(new FormatExpre(0, "", sName));
                    }
                    else
                    {
                        // Any other name is a fee-item part when it matches an enabled item's
                        // expression code, else a variable.
                        parts.Add(new FormatExpre(GetFareItemByName(sName) != null ? 3 : 2, sName, sName));
                    }
                }
                else
                {
                    // Every other stop character is its own part, so ">=" becomes two parts, ">"
                    // and "=".
                    parts.Add(new FormatExpre(0, "", c.ToString()));
                }
                // Continues after the number or name; for single-character parts j is already one
                // past i.
                i = j;
            }
            return parts;
        }

        public List<FormatExpre> ᜁ(string sExpress, bool bCheck) => ReformatExprs(sExpress, bCheck);

        /// <summary>Links each item to its summary parent: the item of the same sort whose display code is its own up to the last ".".</summary>
        public void ReCountChildRate()
        {
            // Without items nothing is linked.
            if (gFareItems == null)
            {
                return;
            }
            // Child lists are cleared first, so that each run rebuilds them from gParent alone and
            // no stale child stays.
            foreach (cFareItem item in gFareItems.Values)
            {
                item.Childs = null;
            }
            foreach (cFareItem item in gFareItems.Values)
            {
                int i = (item.ItemShowName ?? "").LastIndexOf('.');
                // Only items without a stored gParent get one derived, and the result is written
                // back, so later runs keep it. Example: "1.2.3" looks for an item of the same sort
                // shown as "1.2"; if there is none, gParent is set to null.
                if (string.IsNullOrEmpty(item.gParent) && i > 0)
                {
                    string sUp = item.ItemShowName.Substring(0, i);
                    cFareItem up = gFareItems.Values.FirstOrDefault(a => a != item && a.ItemShowName == sUp && a.Sort == item.Sort);
                    item.gParent = up?.ItemCode;
                }
                // The parent is found through GetFareItem, so gParent may hold an item code or a
                // fee or expression code. An item naming itself is not added as its own child.
                cFareItem parent = GetFareItem(item.gParent);
                if (parent != null && parent != item)
                {
                    if (parent.Childs == null)
                    {
                        parent.Childs = new Dictionary<string, cFareItem>();
                    }
                    // Children are keyed by item code, so a rerun overwrites rather than
                    // duplicates.
                    parent.Childs[item.ItemCode] = item;
                }
            }
        }

        /// <summary>Gives an item without GUID its ID as GUID, so that orderings by GUID repeat.</summary>
        public void RecFareItemGuids(cFareItem item)
        {
            // An item that already has a GUID keeps it, and a null item is ignored.
            if (item != null && string.IsNullOrEmpty(item.GUID))
            {
                item.GUID = item.ItemCode;
            }
        }

        public void ᜉ(cFareItem item) { RecFareItemGuids(item); }

        /// <summary>Numbers the items by their order and sets each one's level from its summary parents.</summary>
        public void ResetCalID()
        {
            if (gFareItems == null)
            {
                return;
            }
            foreach (cFareItem item in gFareItems.Values)
            {
                // FareCalID copies OrderLevel as it stands, so __calculateFaresOrder must run
                // first for it to match the current references.
                item.FareCalID = item.OrderLevel;
                int level = 1;
                // Level counts the item and its parents: a top item is 1 and its child is 2. The
                // cap of 10 stops the walk when parents loop; two items naming each other as
                // parent end at 10.
                for (cFareItem up = GetFareItem(item.gParent); up != null && level < 10; up = GetFareItem(up.gParent))
                {
                    level++;
                }
                item.Graded = level;
            }
        }

        /// <summary>Orders the items so that an item comes after the items its expression refers to.</summary>
        public void __calculateFaresOrder()
        {
            if (gFareItems == null)
            {
                return;
            }
            // One depth table serves the whole run, so each item's references are parsed once and
            // shared items are not walked again.
            Dictionary<cFareItem, int> depth = new Dictionary<cFareItem, int>();
            foreach (cFareItem item in gFareItems.Values)
            {
                // OrderLevel is the length of the longest reference chain below the item. If A
                // refers to B and B refers to nothing, B gets 0 and A gets 1.
                item.OrderLevel = ReferDepth(item, depth, 0);
            }
        }

        private int ReferDepth(cFareItem item, Dictionary<cFareItem, int> depth, int guard)
        {
            int d = 0;
            // An item already measured returns its stored depth.
            if (depth.TryGetValue(item, out d))
            {
                return d;
            }
            // Past 50 nested calls no parts are parsed and the item counts as depth 0. This ends
            // the recursion when references form a cycle, since depths are stored only on return.
            List<FormatExpre> parts = guard < 50 ? ReformatExprs(item.GetAssignedJVal(), false) : null;
            if (parts != null)
            {
                foreach (FormatExpre part in parts.Where(a => a.exType == 3))
                {
                    cFareItem refer = GetFareItemByName(part.exCode);
                    // References that resolve to no enabled item, or to the item itself, add
                    // nothing.
                    if (refer != null && refer != item)
                    {
                        d = Math.Max(d, ReferDepth(refer, depth, guard + 1) + 1);
                    }
                }
            }
            depth[item] = d;
            return d;
        }

        /// <summary>Clears the calculation state of every item.</summary>
        public void ClearState()
        {
            // Same as ᜂ(false), so every item's value is also reset to 0.
            ᜂ(false);
        }

        public void ᜂ(bool bDone)
        {
            if (gFareItems == null)
            {
                return;
            }
            foreach (cFareItem item in gFareItems.Values)
            {
                // Every item gets its JS flag set to bDone and its failed flag cleared; only a
                // false bDone also zeroes the value.
                item.SetJS(bDone);
                item.SetFailed(false);
                if (!bDone)
                {
                    item.SetItemValue(0);
                }
            }
        }

        /// <summary>Stores a node expression under its fee item; it replaces one for the same node and stage.</summary>
        public void AddFareExpress(cFareExpre expre)
        {
            // The item is resolved from expre.ItemID through GetFareItem. A null expression or an
            // unknown item is dropped silently.
            cFareItem item = expre == null ? null : GetFareItem(expre.ItemID);
            if (item == null)
            {
                return;
            }
            if (item.FareExpres == null)
            {
                item.FareExpres = new Dictionary<string, cFareExpre>();
            }
            // Expressions are keyed by their Code, so one with the same Code overwrites the stored
            // one.
            item.FareExpres[expre.Code] = expre;
        }

        public void AddFareExpre(cFareExpre expre) { AddFareExpress(expre); }
        public void AddExprss(cFareExpre expre) { AddFareExpress(expre); }

        /// <summary>The expression of a fee item on a node and stage, deleted or not.</summary>
        public cFareExpre GetFareExpress(string sPartID, string sTermID, string sItemID)
        {
            cFareItem item = GetFareItem(sItemID);
            if (item == null || item.FareExpres == null)
            {
                return null;
            }
            // PartID compares ignoring case. TermID compares exactly with null read as "", so a
            // null stage matches an empty one. The first match in dictionary order is returned.
            return item.FareExpres.Values.FirstOrDefault(e => e != null && string.Compare(e.PartID, sPartID, true) == 0 && (e.TermID ?? "") == (sTermID ?? ""));
        }

        public cFareExpre GetFareExpre(string sPartID, string sTermID, string sItemID) => GetFareExpress(sPartID, sTermID, sItemID);
    }
}
