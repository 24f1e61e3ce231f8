using Fenlerel.Common.DomainClasses.Interfaces;

namespace Fenlerel.Common.DomainClasses
{
    /// <summary>
    /// The order states the app groups orders by, as the int status values the server sends.
    /// TimedOut and PaymentFailed have no OrderStatus member.
    /// </summary>
    public static class OrderState
    {
        public const int Received = (int)OrderStatus.SUBMITTED;
        public const int Preparing = (int)OrderStatus.ACKNOWLEDGED;
        public const int ReadyForCollection = (int)OrderStatus.READY;
        public const int Rejected = (int)OrderStatus.REJECTED;
        public const int Collected = (int)OrderStatus.COMPLETED;
        public const int TimedOut = 9;
        public const int PaymentFailed = 10;
    }
}
