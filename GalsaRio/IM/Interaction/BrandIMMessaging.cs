using System;
using System.Threading.Tasks;
using actions;
using GalsaRio.Infrastructure.IPC;

namespace GalsaRio.IM.Interaction
{
    /// <summary>
    /// Contact-card requests travel on one IPC channel per brand.
    /// </summary>
    public interface IBrandIMMessagePublisher
    {
        Task PublishToBrand(string brandCode, string message);
    }

    public class BrandIMMessagePublisher : IBrandIMMessagePublisher
    {
        /// <summary>
        /// For example, brand "rc" gives "com.telrario.officeim.rc".
        /// </summary>
        public static string GetBrandChannel(string brandCode)
        {
            return $"{Constants.RCOfficeIMAppId}.{brandCode}";
        }

        public Task PublishToBrand(string brandCode, string message)
        {
            return new DefaultMessagePublisher(GetBrandChannel(brandCode)).PublishAsync(message);
        }
    }

    public class BrandIMMessageSubscriber : IMessageSubscriber, IDisposable
    {
        private readonly DefaultMessageSubscriber _subscriber;

        public BrandIMMessageSubscriber(string brandCode)
        {
            _subscriber = new DefaultMessageSubscriber(BrandIMMessagePublisher.GetBrandChannel(brandCode));
        }

        public void Subscribe(Action<string> callback)
        {
            _subscriber.Subscribe(callback);
        }

        public void Dispose()
        {
            _subscriber.Dispose();
        }
    }

    /// <summary>
    /// A contact-card request as the IM host sends it.
    /// </summary>
    public class InterationRequest<T>
    {
        public T Message { get; set; }
    }
}
