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

namespace Client.ServiceReference.TMS
{
    [System.Runtime.Serialization.DataContractAttribute(Name="SharePoint", Namespace="wcf")]
    public partial class SharePoint
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Id { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerName { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerDisplayName { get; set; }

        /// <summary>
        /// 共有ポイント配下のパスを、サーバーが扱うパス（\\サーバー名\共有名\パス）にする
        /// </summary>
        /// <param name="path">共有ポイント配下のパス</param>
        public string getVVAULTdrivePath(string path)
        {
            string root = string.Format(@"\\{0}\{1}", ServerName, Name);
            string relative = (path ?? "").Replace('/', '\\').Trim('\\');
            return relative.Length == 0 ? root : root + @"\" + relative;
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(Name="ArchiveContent", Namespace="wcf")]
    public partial class ArchiveContent
    {
        /// <summary>
        /// このコンテンツを保持するバックアップの ID
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Id { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsFolder { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long Size { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime BackupDate { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime UpdateDate { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsHidden { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsOSProtected { get; set; }

        /// <summary>
        /// バージョン一覧で、選択されたコンテンツと同じバックアップのものか（クライアント側のみ）
        /// </summary>
        public bool IsBaseContent { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute(Name="GetArchiveFileDataRequest", Namespace="wcf")]
    public partial class GetArchiveFileDataRequest
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SessionId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SharePointId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContentId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileFullPath { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long Offset { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Length { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute(Name="FileData", Namespace="wcf")]
    public partial class FileData
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Data { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long FileSize { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorInfo", Namespace="wcf")]
    public partial class ErrorInfo
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Code { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
    }

    public partial class ExplorerTimeMachineServiceClient : System.ServiceModel.ClientBase<ExplorerTimeMachineService>, ExplorerTimeMachineService
    {
        public ExplorerTimeMachineServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public SharePoint[] GetAllSharePoints(string sessionId)
        {
            return base.Channel.GetAllSharePoints(sessionId);
        }

        public System.Threading.Tasks.Task<SharePoint[]> GetAllSharePointsAsync(string sessionId)
        {
            return base.Channel.GetAllSharePointsAsync(sessionId);
        }

        public ArchiveContent[] GetArchiveContents(string sessionId, string sharePointId, string folderFullPath, System.DateTime time, string sortKey, string sortOrder, int offset, int limit)
        {
            return base.Channel.GetArchiveContents(sessionId, sharePointId, folderFullPath, time, sortKey, sortOrder, offset, limit);
        }

        public System.Threading.Tasks.Task<ArchiveContent[]> GetArchiveContentsAsync(string sessionId, string sharePointId, string folderFullPath, System.DateTime time, string sortKey, string sortOrder, int offset, int limit)
        {
            return base.Channel.GetArchiveContentsAsync(sessionId, sharePointId, folderFullPath, time, sortKey, sortOrder, offset, limit);
        }

        public ArchiveContent[] GetArchiveFileVersions(string sessionId, string sharePointId, string contentId, string fileFullPath, int offset, int limit)
        {
            return base.Channel.GetArchiveFileVersions(sessionId, sharePointId, contentId, fileFullPath, offset, limit);
        }

        public System.Threading.Tasks.Task<ArchiveContent[]> GetArchiveFileVersionsAsync(string sessionId, string sharePointId, string contentId, string fileFullPath, int offset, int limit)
        {
            return base.Channel.GetArchiveFileVersionsAsync(sessionId, sharePointId, contentId, fileFullPath, offset, limit);
        }

        public FileData GetArchiveFileData(GetArchiveFileDataRequest request)
        {
            return base.Channel.GetArchiveFileData(request);
        }

        public System.Threading.Tasks.Task<FileData> GetArchiveFileDataAsync(GetArchiveFileDataRequest request)
        {
            return base.Channel.GetArchiveFileDataAsync(request);
        }
    }
}

namespace Client.ServiceReference.TMSSys
{
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorInfo", Namespace="wcf")]
    public partial class ErrorInfo
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Code { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
    }

    public partial class ExplorerLoginServiceClient : System.ServiceModel.ClientBase<ExplorerLoginService>, ExplorerLoginService
    {
        public ExplorerLoginServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public string Login(string userName, string passWord, int[] version)
        {
            return base.Channel.Login(userName, passWord, version);
        }

        public System.Threading.Tasks.Task<string> LoginAsync(string userName, string passWord, int[] version)
        {
            return base.Channel.LoginAsync(userName, passWord, version);
        }

        public void Logout(string sessionId)
        {
            base.Channel.Logout(sessionId);
        }

        public System.Threading.Tasks.Task LogoutAsync(string sessionId)
        {
            return base.Channel.LogoutAsync(sessionId);
        }
    }
}
