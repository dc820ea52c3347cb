/*
 * Ten completion-event argument classes for the SMS service's asynchronous operations. Each
 * constructor only passes the error, the cancelled flag and the caller's state object on to
 * AsyncCompletedEventArgs, and the classes add no members. A handler can therefore learn whether a
 * call failed or was cancelled, and which call it was. It gets no value the service returned.
 */
using System;
using System.ComponentModel;

namespace TangramSendSMS.SMS
{
    // Event arguments of the SMS service's asynchronous calls whose handlers this part declares.
    public class AddSMSSendCompletedEventArgs : AsyncCompletedEventArgs { public AddSMSSendCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    /// <summary>
    /// UserState is the object given when the call was started. It is how a handler tells apart
    /// several calls of the same operation that are in flight at once.
    /// </summary>
    public class UpdateServiceMessageByIdCompletedEventArgs : AsyncCompletedEventArgs { public UpdateServiceMessageByIdCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    public class GetNotSendSMSListCompletedEventArgs : AsyncCompletedEventArgs { public GetNotSendSMSListCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    public class IsGetReportCompletedEventArgs : AsyncCompletedEventArgs { public IsGetReportCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    /// <summary>
    /// SendSMSSvc.AddSMSSendList in SmsBackgroundWorker returns an int; completion here exposes no
    /// such number.
    /// </summary>
    public class AddSMSSendListCompletedEventArgs : AsyncCompletedEventArgs { public AddSMSSendListCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    public class AddSMSSendDeptListCompletedEventArgs : AsyncCompletedEventArgs { public AddSMSSendDeptListCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    public class SendClientNoticeCompletedEventArgs : AsyncCompletedEventArgs { public SendClientNoticeCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    public class UpdateNoticeStatusCompletedEventArgs : AsyncCompletedEventArgs { public UpdateNoticeStatusCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    public class UpdateSMSSendCompletedEventArgs : AsyncCompletedEventArgs { public UpdateSMSSendCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    public class UpdateSendStatusCompletedEventArgs : AsyncCompletedEventArgs { public UpdateSendStatusCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
}
