/*
 * Each MelrevioService operation maps to a pair of contract classes. Each wrapped class becomes
 * one SOAP body element, named by WrapperName in the service namespace, whose fields become
 * unqualified children in Order. For six operations, a public method packs plain strings into the
 * request contract, calls the explicit interface method that forwards to ClientBase's Channel, and
 * returns the response's return field. memberInfoSync, clientUpdateLink and clientUpdateSync have
 * no string wrapper and take their contract objects through the interface. Nothing here catches
 * faults or transport errors, so they reach the caller as exceptions.
 */
namespace qlyClients.qlyService {
    
    // The rest of the service reference: wrapped message contracts and the client.
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="upload", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class upload {
        
        /// <summary>
        /// Namespace "" makes arg0 an unqualified element inside the upload wrapper, which itself
        /// carries the service namespace.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string arg0;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="uploadResponse", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class uploadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="heartBeatMon", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class heartBeatMon {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="heartBeatMonResponse", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class heartBeatMonResponse {
        
        /// <summary>
        /// heartBeatMon's reply arrives the same way, as the text of an unqualified return element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="hotelCodePush", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class hotelCodePush {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string arg0;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="hotelCodePushResponse", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class hotelCodePushResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateOrderState", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class updateOrderState {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string arg0;
        
        /// <summary>
        /// Order 1 places arg1 after arg0 in the request body.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string arg1;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateOrderStateResponse", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class updateOrderStateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="orderSync", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class orderSync {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string arg0;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="orderSyncResponse", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class orderSyncResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="initSwapData", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class initSwapData {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string arg0;
        
        /// <summary>
        /// Uses the same two-field layout as updateOrderState: arg0 first, then arg1.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string arg1;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="initSwapDataResponse", WrapperNamespace="http://service.swap.example/", IsWrapped=true)]
    public partial class initSwapDataResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
    }
    
    public partial class memberInfoSync {
    }
    
    public partial class memberInfoSyncResponse {
    }
    
    public partial class clientUpdateLink {
    }
    
    public partial class clientUpdateLinkResponse {
    }
    
    public partial class clientUpdateSync {
    }
    
    public partial class clientUpdateSyncResponse {
    }
    
    public partial class MelrevioServiceClient : System.ServiceModel.ClientBase<MelrevioService>, MelrevioService {
        
        /// <summary>
        /// ClientBase takes the endpoint for this contract from application configuration.
        /// </summary>
        public MelrevioServiceClient() {
        }
        
        /// <summary>
        /// The binding and address are given in code instead of configuration.
        /// </summary>
        public MelrevioServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Explicit implementation, callable only through a MelrevioService reference; the request
        /// object goes to the channel unchanged.
        /// </summary>
        memberInfoSyncResponse MelrevioService.memberInfoSync(memberInfoSync request) {
            // Channel is the typed proxy that ClientBase creates; the call blocks until a reply or
            // a timeout.
            return base.Channel.memberInfoSync(request);
        }
        
        clientUpdateLinkResponse MelrevioService.clientUpdateLink(clientUpdateLink request) {
            return base.Channel.clientUpdateLink(request);
        }
        
        clientUpdateSyncResponse MelrevioService.clientUpdateSync(clientUpdateSync request) {
            return base.Channel.clientUpdateSync(request);
        }
        
        /// <summary>
        /// Contract-typed form used by the string wrapper below.
        /// </summary>
        uploadResponse MelrevioService.upload(upload request) {
            return base.Channel.upload(request);
        }
        
        /// <summary>
        /// Wraps the string in an upload request and calls through the interface cast, because the
        /// contract-typed method is explicit. It returns the reply text, so upload(x) sends x as
        /// arg0 and yields the return element.
        /// </summary>
        public string upload(string arg0) {
            upload inValue = new upload();
            inValue.arg0 = arg0;
            return ((MelrevioService)(this)).upload(inValue).@return;
        }
        
        heartBeatMonResponse MelrevioService.heartBeatMon(heartBeatMon request) {
            return base.Channel.heartBeatMon(request);
        }
        
        public string heartBeatMon() {
            // The request has no fields, but IsWrapped still sends an empty heartBeatMon body
            // element.
            heartBeatMon inValue = new heartBeatMon();
            return ((MelrevioService)(this)).heartBeatMon(inValue).@return;
        }
        
        hotelCodePushResponse MelrevioService.hotelCodePush(hotelCodePush request) {
            return base.Channel.hotelCodePush(request);
        }
        
        /// <summary>
        /// Follows the same pattern, with arg0 carrying the given string.
        /// </summary>
        public string hotelCodePush(string arg0) {
            hotelCodePush inValue = new hotelCodePush();
            inValue.arg0 = arg0;
            return ((MelrevioService)(this)).hotelCodePush(inValue).@return;
        }
        
        updateOrderStateResponse MelrevioService.updateOrderState(updateOrderState request) {
            return base.Channel.updateOrderState(request);
        }
        
        /// <summary>
        /// arg0 and arg1 are passed through in that order, matching the contract's Order values.
        /// </summary>
        public string updateOrderState(string arg0, string arg1) {
            updateOrderState inValue = new updateOrderState();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((MelrevioService)(this)).updateOrderState(inValue).@return;
        }
        
        orderSyncResponse MelrevioService.orderSync(orderSync request) {
            return base.Channel.orderSync(request);
        }
        
        /// <summary>
        /// Returns the reply text unparsed.
        /// </summary>
        public string orderSync(string arg0) {
            orderSync inValue = new orderSync();
            inValue.arg0 = arg0;
            return ((MelrevioService)(this)).orderSync(inValue).@return;
        }
        
        initSwapDataResponse MelrevioService.initSwapData(initSwapData request) {
            return base.Channel.initSwapData(request);
        }
        
        /// <summary>
        /// Both arguments travel as strings, in the same order as updateOrderState.
        /// </summary>
        public string initSwapData(string arg0, string arg1) {
            initSwapData inValue = new initSwapData();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((MelrevioService)(this)).initSwapData(inValue).@return;
        }
    }
}
