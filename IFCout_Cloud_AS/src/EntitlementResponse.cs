/*
 * Serializable data holder pairing user and app identifiers with a validity flag and message.
 */
using System;

namespace IFCout_Cloud_AS
{
    [Serializable]
    public class EntitlementResponse
    {
        public string UserId { get; set; }
        public string AppId { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
}
