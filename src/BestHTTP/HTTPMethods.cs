/*
 * Enumerates HTTP verbs stored as byte values, Get being zero and the default.
 */
namespace BestHTTP
{
    public enum HTTPMethods : byte { Get, Head, Post, Put, Delete, Patch }
}
