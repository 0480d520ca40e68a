namespace GalsaRio.OutlookLogics.Models
{
    /// <summary>
    /// An id handed back to the page.
    /// </summary>
    public class ID<T>
    {
        public ID(T id)
        {
            Id = id;
        }

        public T Id { get; }
    }

    /// <summary>
    /// A successful result handed back to the page.
    /// </summary>
    public class OK<T>
    {
        public OK(T result)
        {
            Result = result;
        }

        public T Result { get; }
    }

    /// <summary>
    /// A result with the error that came with it.
    /// </summary>
    public class GRR<TResult, TError>
    {
        public GRR(TResult result, TError error)
        {
            Result = result;
            Error = error;
        }

        public TResult Result { get; }

        public TError Error { get; }
    }

    /// <summary>
    /// A callback's result: its type (such as a status) and its data.
    /// </summary>
    public class CTR<TType, TData>
    {
        public CTR(TType type, TData data)
        {
            Type = type;
            Data = data;
        }

        public TType Type { get; }

        public TData Data { get; }
    }
}
