namespace qlyClients.qlyService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://service.swap.example/", ConfigurationName="qlyService.MelrevioService")]
    public interface MelrevioService {
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        memberInfoSyncResponse memberInfoSync(memberInfoSync request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        uploadResponse upload(upload request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        heartBeatMonResponse heartBeatMon(heartBeatMon request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        clientUpdateLinkResponse clientUpdateLink(clientUpdateLink request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        hotelCodePushResponse hotelCodePush(hotelCodePush request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        updateOrderStateResponse updateOrderState(updateOrderState request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        clientUpdateSyncResponse clientUpdateSync(clientUpdateSync request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        orderSyncResponse orderSync(orderSync request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        initSwapDataResponse initSwapData(initSwapData request);
    }
}
