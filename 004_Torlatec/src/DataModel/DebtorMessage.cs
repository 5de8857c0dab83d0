/*
 * Stores one localized debtor message text as a CompanySetup record. saveFields packs a language
 * byte, the text and a trailing zero byte into _Data before the base save. loadFields reads the
 * language and text back after the base load has run. The message type shares the inherited
 * _SubType byte, cast to the same enum as the debtor e-mail setup.
 */
using System;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class DebtorMessage : CompanySetup
    {
        public const int SETUP_TYPE = (int)CompanySetupType.DebtorMessages;
        public string _Text;

        public override byte __SetupType()
        {
            return (byte)CompanySetupType.DebtorMessages;
        }

        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            var w = StreamingManagerReuse.Create(wOrg.CompanyId);
            w.write((byte)_Language);
            Streaming.writeString(_Text, w);
            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            base.loadFields(rOrg, SavedWithVersion);

            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            this._Language = (Language)r.readByte();
            this._Text = r.readString();
            r.Release();
        }

        public DebtorEmailType _MessageType
        {
            get { return (DebtorEmailType)this._SubType; }
            set { _SubType = (Byte)value; }
        }
    }
}
