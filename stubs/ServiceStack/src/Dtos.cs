// Stand-in for the ServiceStack.Interfaces marker interfaces and common DTOs that the request DTOs use.
// Written from this project's callers; not ServiceStack's own code.
namespace ServiceStack
{
    /// <summary>A request DTO whose service answers with a <typeparamref name="T"/>.</summary>
    public interface IReturn<T> { }

    /// <summary>A request DTO whose service answers with no body.</summary>
    public interface IReturnVoid { }

    public interface IGet { }

    public interface IPost { }

    /// <summary>The error part of a response: error code (the exception type) and message.</summary>
    public class ResponseStatus
    {
        public string ErrorCode { get; set; }

        public string Message { get; set; }
    }

    public class EmptyResponse
    {
        public ResponseStatus ResponseStatus { get; set; }
    }
}
