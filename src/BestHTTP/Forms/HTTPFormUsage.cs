using BestHTTP;

namespace BestHTTP.Forms
{
    /// <summary>
    /// Http POST form usages.
    /// </summary>
    public enum HTTPFormUsage
    {
        /// <summary>
        /// HTTPRequest decides which type should it use based on the fields added to form.
        /// </summary>
        Automatic,

        /// <summary>
        /// The request will send the fields as url-encoded. http://www.w3.org/TR/html4/interact/forms.html#h-17.13.4.1
        /// </summary>
        UrlEncoded,

        /// <summary>
        /// The request will send the fields as form-data. http://www.w3.org/TR/html4/interact/forms.html#h-17.13.4.2
        /// </summary>
        Multipart,

        /// <summary>
        /// Hopefully the form works with the Unity server backend.
        /// </summary>
        Unity
    }
}
