/*
 * Packs an OAuth access token and its secret into one storage string by joining them, and splits
 * such a string back into a token.
 */
using System;
using DevDefined.OAuth.Storage.Basic;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Implementations.Services
{
    public static class TokenParser
    {
        public static String BuildStorageString(AccessToken token)
        {
            return token.Token + token.TokenSecret;
        }

        public static AccessToken ParseStorageString(string accessTokenStorageString)
        {
            // Only strings of exactly 72 characters are accepted. They are cut into two halves of
            // 36, so a round trip works only when each part is 36 characters long.
            if (accessTokenStorageString.Length != 72)
            {
                return null;
            }
            string[] tokens = { accessTokenStorageString.Substring(0, 36), accessTokenStorageString.Substring(36, 36) };
            AccessToken accessToken = new AccessToken {Token = tokens[0], TokenSecret = tokens[1]};
            return accessToken;
        }
    }
}
