namespace Common.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// A message to the game server: RequestData is posted as JSON to the server URL plus Name,
    /// and the answer is read into ResponseData.
    /// </summary>
    public abstract class HttpMessage<TRequest, TResponse>
    {
        protected HttpMessage(TRequest requestData)
        {
            RequestData = requestData;
        }

        public string Name
        {
            get { return GetType().Name; }
        }

        public TRequest RequestData { get; private set; }
        public TResponse ResponseData { get; set; }
    }
}
