/*
 * Reopens an RDO message by entry ID, with optional MAPI open flags. The online-mode variant
 * passes NoCache combined with BestAccess.
 */
namespace caltevia.Common.Outlook.Extended.Extensions
{
    using System;
    using caltevia.Common.Core;
    using Redemption;

    public static class RdoMailExtensions
    {
        public static RDOMail ReopenInOnlineMode(this RDOMail message, RDOSession session = null)
        {
            return message.Reopen(session, MapiFlags.NoCache | MapiFlags.BestAccess);
        }

        public static RDOMail Reopen(this RDOMail message, RDOSession session = null,
            int? flags = null)
        {
            using (var disposables = new COMHelper())
            {
                if (session == null)
                {
                    // A session taken from the message is released when the using block ends. A
                    // session passed in by the caller is left to the caller.
                    session = message.Session;
                    disposables.Add(session);
                }
                if (flags.HasValue)
                {
                    return session.GetMessageFromID(message.EntryID, Type.Missing, flags.Value);
                }
                else
                {
                    // Without flags, both store ID and flags are Type.Missing.
                    return session.GetMessageFromID(message.EntryID, Type.Missing, Type.Missing);
                }
            }
        }
    }
}
