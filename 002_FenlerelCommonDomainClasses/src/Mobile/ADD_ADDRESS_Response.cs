/*
 * Reply for adding an address. A wrapper holds a body that carries the BaseResponse header, the
 * new AddressEntityID and messages, and success in that body is a second name for the inherited
 * Success field.
 */
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Mobile
{
    public class ADD_ADDRESS_Response : ITorvoraAPiResponse
    {
        public ADD_ADDRESS_Response_Response response { get; set; }

    }

    public class ADD_ADDRESS_Response_Response : BaseResponse
    {
        public ADD_ADDRESS_Response_Response() : base()
        {
        }

        public ADD_ADDRESS_Response_Response(Int32 Success) : base(Success)
        {
        }

        public Int32 success { get => Success; set => Success = value; }

        public Guid AddressEntityID { get; set; }

        public List<Message> messages { get; set; }
    }
}
