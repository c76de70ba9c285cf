/*
 * Asks the server whether a user already exists for a platform-specific user id, sending the
 * current UserId along with it; the reply carries only the yes-or-no answer in UserExisted.
 */
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class CheckForExistingPlatformSpecificUserMessage : HttpMessage<CheckForExistingPlatformSpecificUserMessage.RequestData, CheckForExistingPlatformSpecificUserMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public string PlatformSpecificUserId;
        }

        public class ResponseData
        {
            public bool UserExisted;
        }

        public CheckForExistingPlatformSpecificUserMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
