/*
 * Streams the login request: saveFields writes its fields in one fixed order, and loadFields reads
 * them back in that same order, accepting only record version 1. When isEncrypted is set, the
 * password travels as a UTF-8 byte block scrambled by Encryption. The key for that scrambling is
 * hashed from LoginId, so LoginId is written and read before the password.
 */
using System;
using System.Text;
using Torlatec.Common.User;

namespace Torlatec.Common
{
    /// <summary>
    /// The login request. With isEncrypted the password is sent scrambled with a key made from
    /// the login id, and loadFields unscrambles it again.
    /// </summary>
    public class LoginCommon : TorlatecStreamableEntity
    {
        public const int CLASSID = 2577;

        public string LoginId;
        public string password;
        public bool isEncrypted;
        public LoginType loginProfile;
        public Language DefaultLanguage;
        public bool compression;
        public int ClientAPIVersion;
        public Guid AccessIdent;
        public byte[] LoggedInCookie;

        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        /// <summary>
        /// FNV-1a of the login id, the same on every runtime.
        /// </summary>
        static int PasswordKey(string LoginId)
        {
            uint h = 2166136261;
            if (LoginId != null)
                foreach (var c in LoginId)
                    h = (h ^ c) * 16777619;
            // OR-ing in 1 makes the key odd and so never 0, the key Encryption would leave
            // unscrambled.
            return (int)(h | 1);
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(LoginId);
            // The flag goes ahead of the password so that loadFields knows whether to read a byte
            // block or a plain string.
            w.write(isEncrypted);
            if (isEncrypted && password != null)
                w.writeBytes(Encryption.Encrypt(Encoding.UTF8.GetBytes(password), PasswordKey(LoginId)));
            else
                w.write(password);
            w.writeByte((byte)loginProfile);
            w.writeByte((byte)DefaultLanguage);
            w.write(compression);
            w.writeNum(ClientAPIVersion);
            w.write(AccessIdent);
            w.writeBytes(LoggedInCookie);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            LoginId = r.readString();
            isEncrypted = r.readBoolean();
            if (isEncrypted)
            {
                var pw = r.readBytes();
                // The key is rebuilt from the LoginId just read, so it matches the key the writer
                // used; a null byte block gives a null password.
                password = pw != null ? Encoding.UTF8.GetString(Encryption.Decrypt(pw, PasswordKey(LoginId))) : null;
            }
            else
                password = r.readString();
            loginProfile = (LoginType)r.readByte();
            DefaultLanguage = (Language)r.readByte();
            compression = r.readBoolean();
            ClientAPIVersion = (int)r.readNum();
            AccessIdent = r.GetGuid();
            LoggedInCookie = r.readBytes();
        }
    }
}
