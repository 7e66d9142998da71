namespace Client.ServiceReference.TMS {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="wcf", ConfigurationName="ServiceReference.TMS.ExplorerTimeMachineService")]
    public interface ExplorerTimeMachineService {
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerTimeMachineService/GetAllSharePoints", ReplyAction="wcf/ExplorerTimeMachineService/GetAllSharePointsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Client.ServiceReference.TMS.ErrorInfo), Action="wcf/ExplorerTimeMachineService/GetAllSharePointsErrorInfoFault", Name="ErrorInfo")]
        Client.ServiceReference.TMS.SharePoint[] GetAllSharePoints(string sessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerTimeMachineService/GetAllSharePoints", ReplyAction="wcf/ExplorerTimeMachineService/GetAllSharePointsResponse")]
        System.Threading.Tasks.Task<Client.ServiceReference.TMS.SharePoint[]> GetAllSharePointsAsync(string sessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerTimeMachineService/GetArchiveContents", ReplyAction="wcf/ExplorerTimeMachineService/GetArchiveContentsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Client.ServiceReference.TMS.ErrorInfo), Action="wcf/ExplorerTimeMachineService/GetArchiveContentsErrorInfoFault", Name="ErrorInfo")]
        Client.ServiceReference.TMS.ArchiveContent[] GetArchiveContents(string sessionId, string sharePointId, string folderFullPath, System.DateTime time, string sortKey, string sortOrder, int offset, int limit);
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerTimeMachineService/GetArchiveContents", ReplyAction="wcf/ExplorerTimeMachineService/GetArchiveContentsResponse")]
        System.Threading.Tasks.Task<Client.ServiceReference.TMS.ArchiveContent[]> GetArchiveContentsAsync(string sessionId, string sharePointId, string folderFullPath, System.DateTime time, string sortKey, string sortOrder, int offset, int limit);
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerTimeMachineService/GetArchiveFileVersions", ReplyAction="wcf/ExplorerTimeMachineService/GetArchiveFileVersionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Client.ServiceReference.TMS.ErrorInfo), Action="wcf/ExplorerTimeMachineService/GetArchiveFileVersionsErrorInfoFault", Name="ErrorInfo")]
        Client.ServiceReference.TMS.ArchiveContent[] GetArchiveFileVersions(string sessionId, string sharePointId, string contentId, string fileFullPath, int offset, int limit);
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerTimeMachineService/GetArchiveFileVersions", ReplyAction="wcf/ExplorerTimeMachineService/GetArchiveFileVersionsResponse")]
        System.Threading.Tasks.Task<Client.ServiceReference.TMS.ArchiveContent[]> GetArchiveFileVersionsAsync(string sessionId, string sharePointId, string contentId, string fileFullPath, int offset, int limit);
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerTimeMachineService/GetArchiveFileData", ReplyAction="wcf/ExplorerTimeMachineService/GetArchiveFileDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Client.ServiceReference.TMS.ErrorInfo), Action="wcf/ExplorerTimeMachineService/GetArchiveFileDataErrorInfoFault", Name="ErrorInfo")]
        Client.ServiceReference.TMS.FileData GetArchiveFileData(Client.ServiceReference.TMS.GetArchiveFileDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerTimeMachineService/GetArchiveFileData", ReplyAction="wcf/ExplorerTimeMachineService/GetArchiveFileDataResponse")]
        System.Threading.Tasks.Task<Client.ServiceReference.TMS.FileData> GetArchiveFileDataAsync(Client.ServiceReference.TMS.GetArchiveFileDataRequest request);
    }
}

namespace Client.ServiceReference.TMSSys 
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="wcf", ConfigurationName="ServiceReference.TMSSys.ExplorerLoginService")]
    public interface ExplorerLoginService {
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerLoginService/Login", ReplyAction="wcf/ExplorerLoginService/LoginResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Client.ServiceReference.TMSSys.ErrorInfo), Action="wcf/ExplorerLoginService/LoginErrorInfoFault", Name="ErrorInfo")]
        string Login(string userName, string passWord, int[] version);
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerLoginService/Login", ReplyAction="wcf/ExplorerLoginService/LoginResponse")]
        System.Threading.Tasks.Task<string> LoginAsync(string userName, string passWord, int[] version);
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerLoginService/Logout", ReplyAction="wcf/ExplorerLoginService/LogoutResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Client.ServiceReference.TMSSys.ErrorInfo), Action="wcf/ExplorerLoginService/LogoutErrorInfoFault", Name="ErrorInfo")]
        void Logout(string sessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="wcf/ExplorerLoginService/Logout", ReplyAction="wcf/ExplorerLoginService/LogoutResponse")]
        System.Threading.Tasks.Task LogoutAsync(string sessionId);
    }
}
