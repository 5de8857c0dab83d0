/*
 * Holds the settings for debtor e-mail and serializes them into the inherited _Data payload.
 * Boolean options and a two-bit sender provider are packed into the inherited _Flags short, and
 * the e-mail type lives in the inherited _SubType byte. saveFields writes a language byte and four
 * text fields, then a presence byte whose bits decide which optional groups follow. loadFields
 * parses _Data only after base.loadFields has run, reading the same groups in the same order.
 */
using System;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class DebtorEmailSetup : CompanySetup
    {
        public const int SETUP_TYPE = (int)CompanySetupType.DebtorEmail;

        public string _EmailSendFrom;
        public string _ReplyTo;
        public string _NameInEmail;
        public string _EmailSubject;
        public string _Body;

        public string _Bcc;
        public int _port;
        public string _host;
        public string _smtpUser;
        public string _smtpPassword;
        public Byte[] _certificate;
        public string _companySMTP;

        public override byte __SetupType()
        {
            return (byte)CompanySetupType.DebtorEmail;
        }

        public bool _Html
        {
            get
            {
                return (_Flags & 2) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~2) | (value ? 2 : 0));
            }

        }
        public bool _Ssl
        {
            get
            {
                return (_Flags & 4) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~4) | (value ? 4 : 0));
            }

        }
        /// <summary>
        /// This bit is inverted: a cleared bit 8 means true, so a zeroed _Flags value reports that
        /// the sender is added to CC.
        /// </summary>
        public bool _AddSenderToCC
        {
            get
            {
                return (_Flags & 8) == 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~8) | (value ? 0 : 8));
            }

        }
        public bool _AllowDifferentSender
        {
            get
            {
                return (_Flags & 16) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~16) | (value ? 16 : 0));
            }

        }
        public bool _Unicode
        {
            get
            {
                return (_Flags & 32) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~32) | (value ? 32 : 0));
            }
        }
        public bool _EmployeeAsSender
        {
            get
            {
                return (_Flags & 64) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~64) | (value ? 64 : 0));
            }
        }

        public bool _RemoveSpecialSign
        {
            get
            {
                return (_Flags & 128) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~128) | (value ? 128 : 0));
            }

        }
        /// <summary>
        /// Occupies bits 8 and 9 of _Flags. The setter keeps only the low two bits of the value, so
        /// provider value 2 is stored as 2 &lt;&lt; 8 = 512, and any value above 3 wraps.
        /// </summary>
        public SenderProvidor _Providor
        {
            get
            {
                return (SenderProvidor)((_Flags >> 8) & 3);
            }
            set
            {
                _Flags = (short)((_Flags & ~768) | (((int)value & 3) << 8));
            }
        }

        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            var w = StreamingManagerReuse.Create(wOrg.CompanyId);
            w.write((byte)_Language);

            Streaming.writeString(_EmailSendFrom, w);
            Streaming.writeString(_NameInEmail, w);
            Streaming.writeString(_EmailSubject, w);
            Streaming.writeString(_Body, w);

            // Presence bits for the optional groups: bit 1 when any of the four SMTP strings is
            // non-null, bit 2 for a reply-to address, and bit 4 for a company SMTP value. Example:
            // with only _host and _ReplyTo set, the byte is 1 | 2 = 3.
            byte smtpFlags = 0;
            if (_Bcc != null || _host != null || _smtpUser != null || _smtpPassword != null)
                smtpFlags |= 1;
            if (_ReplyTo != null)
                smtpFlags |= 2;
            if (_companySMTP != null)
                smtpFlags |= 4;

            w.write(smtpFlags);

            // Port and certificate are part of the SMTP group, so they are written only when one
            // of the four strings is non-null. A port set on its own is not saved.
            if ((smtpFlags & 1) != 0)
            {
                Streaming.writeString(_Bcc, w);
                Streaming.writeString(_host, w);
                Streaming.writeString(_smtpUser, w);
                Streaming.writeString(_smtpPassword, w);
                w.writeNum(_port);
                StreamingManager.writeBytes(_certificate, w);
            }

            if ((smtpFlags & 2) != 0)
                Streaming.writeString(_ReplyTo, w);

            if ((smtpFlags & 4) != 0)
                w.write(_companySMTP);



            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            base.loadFields(rOrg, SavedWithVersion);

            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            // The language byte is the first byte of the payload, matching the write order in
            // saveFields.
            this._Language = (Language)r.readByte();
            this._EmailSendFrom = r.readString();
            this._NameInEmail = r.readString();
            this._EmailSubject = r.readString();
            this._Body = r.readString();
            var smtpFlags = r.readByte();
            // Each group is read only when its presence bit is set; the fields of an absent group
            // keep whatever values they already had.
            if ((smtpFlags & 1) != 0)
            {
                this._Bcc = r.readString();
                this._host = r.readString();
                this._smtpUser = r.readString();
                this._smtpPassword = r.readString();
                this._port = (int)StreamingManager.readNum(r);
                this._certificate = StreamingManager.readBytes(r);
            }
            if ((smtpFlags & 2) != 0)
                this._ReplyTo = r.readString();

            if ((smtpFlags & 4) != 0)
                this._companySMTP = r.readString();


            r.Release();
        }

        /// <summary>
        /// The debtor e-mail type is stored in the inherited _SubType byte.
        /// </summary>
        public DebtorEmailType _EmailType
        {
            get { return (DebtorEmailType)this._SubType; }
            set { _SubType = (Byte)value; }
        }

    }
}
