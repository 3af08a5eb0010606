/*
 * Enumerates authentication schemes, with Unknown first and therefore zero by default.
 */
using BestHTTP;

namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,
        Digest
    }
}
