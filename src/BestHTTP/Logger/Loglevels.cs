/*
 * Orders log levels in ascending values from All at zero to None at five.
 */
using System;

namespace BestHTTP.Logger
{
    public enum Loglevels
    {
        All,

        Information,
        Warning,
        Error,
        Exception,

        None
    }
}
