/*
 * Sends free-text feedback from a user to the server; the reply class is empty, so the caller gets
 * nothing back beyond the request completing.
 */
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class SubmitUserFeedbackMessage : HttpMessage<SubmitUserFeedbackMessage.RequestData, SubmitUserFeedbackMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public string Content;
        }

        public class ResponseData
        {
        }

        public SubmitUserFeedbackMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
