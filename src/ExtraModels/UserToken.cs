/*
 * A token string paired with the DateTime at which it expires.
 */
using System;

namespace SistemaDeFarmaciasAPI.ExtraModels
{
    public class UserToken
    {
        public string token { get; set; }
        public DateTime expiration { get; set; }
    }
}
