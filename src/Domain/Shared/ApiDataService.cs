namespace Domain.Shared
{
    /// <summary>
    /// Envelope of every service answer: the data, whether it failed, and the message.
    /// </summary>
    public class ApiDataService<T>
    {
        public T? Data { get; set; }
        public bool IsError { get; set; }
        public string? MessageError { get; set; }
    }
}
