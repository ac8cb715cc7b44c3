namespace TestAPI.Exceptions
{
    public class UserModelException : Exception
    {
        public UserModelException(string message) : base(message)
        {
        }
    }
}
