/*
 * Represents an error as an error code, where 0 is success, plus an item code and a parameter
 * code, and turns it into display text. Description scans the static MsgList for the first entry
 * whose error code matches and whose set item and parameter codes match. It then fills that
 * entry's format with a name that ICodeDesc finds for the item code. MsgList is shared by every
 * error and must be filled before Description can return anything but the generic unknown-code
 * text.
 */
using System;
using System.Collections.Generic;

namespace IxvaZo
{
    public class ICode : QsGUID
    {
        /// <summary>
        /// The marker for an unset item or parameter code. In a MsgList entry it also acts as a
        /// wildcard that Description lets match any value.
        /// </summary>
        public const int NOTSET = -1;
        public ICode()
        {
        }
    }

    /// <summary>
    /// An error made of eCode, with 0 meaning no error, plus an optional item code and parameter
    /// code, where -1 means not set.
    /// </summary>
    public partial class QsError
    {
        public class ErrMsg
        {
            public QsError Error;
            public string MsgFormat;
            public ErrMsg(QsError e, string m) { Error = e; MsgFormat = m; }
            /// <summary>
            /// Weight for how specific a message is: eCode 3, iCode 2, pCode 1. Description picks
            /// the first match and does not use this.
            /// </summary>
            public int MatchWeight
            {
                get
                {
                    int weight = 0;
                    // For example, an entry (5, 7, NOTSET) weighs 3 + 2 = 5, and a fully set entry
                    // weighs the maximum of 6.
                    if (Error.eCode != -1) weight += 3;
                    if (Error.iCode != -1) weight += 2;
                    if (Error.pCode != -1) weight += 1;
                    return weight;
                }
            }
        }

        protected int _eCode;
        protected int _iCode;
        protected int _pCode;
        /// <summary>
        /// Shared by every QsError, and its order decides which message wins. A specific entry such
        /// as (5, 7, NOTSET) must come before a general (5, NOTSET, NOTSET), or it is never
        /// reached.
        /// </summary>
        public static List<ErrMsg> MsgList = new List<ErrMsg>();

        #region Construction

        public QsError()
        {
            _eCode = 0;
            _iCode = ICode.NOTSET;
            _pCode = ICode.NOTSET;
        }

        public QsError(int ecode)
        {
            SetError(ecode);
        }

        public QsError(int ecode, int icode)
        {
            SetError(ecode, icode);
        }

        public QsError(int ecode, int icode, int pcode)
        {
            SetError(ecode, icode, pcode);
        }

        /// <summary>
        /// The unsigned codes are cast to int. In the default unchecked context uint.MaxValue
        /// becomes -1, which then reads as NOTSET.
        /// </summary>
        public QsError(int ecode, uint icode, uint pcode) : this(ecode, (int)icode, (int)pcode) { }
        #endregion

        #region Set/Get Error

        public int eCode { get { return _eCode; } }

        public int iCode { get { return _iCode; } }

        public int pCode { get { return _pCode; } }

        public void SetError(QsError err)
        {
            _eCode = err._eCode;
            _iCode = err._iCode;
            _pCode = err._pCode;
        }

        /// <summary>
        /// Resets the item and parameter codes so stale values from an earlier error cannot narrow
        /// the Description match.
        /// </summary>
        public void SetError(int ecode)
        {
            _eCode = ecode;
            _iCode = ICode.NOTSET;
            _pCode = ICode.NOTSET;
        }

        public void SetError(int ecode, int icode)
        {
            _eCode = ecode;
            _iCode = icode;
            _pCode = ICode.NOTSET;
        }

        public void SetError(int ecode, int icode, int pcode)
        {
            _eCode = ecode;
            _iCode = icode;
            _pCode = pcode;
        }
        #endregion

        #region Query

        public bool IsAllRight
        {
            get { return eCode == 0; }
        }

        public bool HasError
        {
            get { return eCode != 0; }
        }

        /// <summary>
        /// Codes 11 to 20 inclusive count as system errors. Codes such as 4 or 21 fall in neither
        /// this group nor IsLogicError.
        /// </summary>
        public bool IsSystemError
        {
            get { return eCode == 11 ||
                         eCode == 12 ||
                         eCode == 13 ||
                         eCode == 14 ||
                         eCode == 15 ||
                         eCode == 16 ||
                         eCode == 17 ||
                         eCode == 18 ||
                         eCode == 19 ||
                         eCode == 20; }
        }

        public bool IsLogicError
        {
            get { return eCode == 1 ||
                         eCode == 2 ||
                         eCode == 3 ||
                         eCode == 22; }
        }
        #endregion

        #region Error Message

        private string ICodeDesc
        {
            get
            {
                // Name lookup order: model, then trade item, then concept; the raw number is the
                // fallback.
                FendaTix.BaseModel m = FendaTix.ModelHub.Ins.GetModel<FendaTix.BaseModel>(iCode);
                // A model match returns at once, so the trade and concept lookups run only when no
                // model has this id.
                if (m != null) return m.Name;

                ISystemData sd = null;
                if (sd == null)
                {
                    sd = TradeHub.Ins.GetById(iCode);
                }
                if (sd == null)
                {
                    sd = Concepts.Ins.GetConcept(iCode);
                }
                if (sd != null) return sd.Name;

                // For example, an unmatched iCode 42 yields "42", and an unset one yields "-1".
                return iCode.ToString();
            }
        }

        public string Description
        {
            get
            {
                // The first entry whose eCode matches and whose set iCode and pCode match is
                // chosen, so list order decides between candidates.
                ErrMsg err = null;
                for (int i = 0; i < MsgList.Count; ++i )
                {
                    // For example, an error (1, 42, 1) matches an entry (1, NOTSET, NOTSET) but
                    // skips (1, 42, 2) on its parameter code.
                    if (MsgList[i].Error.eCode != eCode) continue;
                    if (MsgList[i].Error.iCode != ICode.NOTSET && MsgList[i].Error.iCode != iCode) continue;
                    if (MsgList[i].Error.pCode != ICode.NOTSET && MsgList[i].Error.pCode != pCode) continue;
                    err = MsgList[i];
                    break;
                }
                if (err != null)
                {
                    // ICodeDesc is evaluated for every found message, so its lookups run even when
                    // the format has no placeholder.
                    string msg = string.Copy(err.MsgFormat);
                    // "{%id}" in the format is replaced by the name found for iCode.
                    msg = msg.Replace("{%id}", ICodeDesc);
                    return msg;
                }
                // Without a matching entry the raw codes are shown, e.g. "Error Message Unknown
                // eCode=5,iCode=-1,pCode=-1".
                return "Error Message Unknown eCode=" + eCode + ",iCode=" + iCode + ",pCode=" + pCode;
            }
        }
        #endregion
    }
}
