// Part of the stand-in of the archive server (for tests and trying the explorer client on this machine).
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace ArchiveServer
{
    /// <summary>
    /// ログインサービス (server side of the client's ExplorerLoginService)
    /// </summary>
    [ServiceContract(Namespace = "wcf", Name = "ExplorerLoginService")]
    public interface IExplorerLoginService
    {
        [OperationContract(Action = "wcf/ExplorerLoginService/Login", ReplyAction = "wcf/ExplorerLoginService/LoginResponse")]
        [FaultContract(typeof(ErrorInfo), Action = "wcf/ExplorerLoginService/LoginErrorInfoFault", Name = "ErrorInfo")]
        string Login(string userName, string passWord, int[] version);

        [OperationContract(Action = "wcf/ExplorerLoginService/Logout", ReplyAction = "wcf/ExplorerLoginService/LogoutResponse")]
        [FaultContract(typeof(ErrorInfo), Action = "wcf/ExplorerLoginService/LogoutErrorInfoFault", Name = "ErrorInfo")]
        void Logout(string sessionId);
    }

    /// <summary>
    /// アーカイブ参照サービス (server side of the client's ExplorerTimeMachineService)
    /// </summary>
    [ServiceContract(Namespace = "wcf", Name = "ExplorerTimeMachineService")]
    public interface IExplorerTimeMachineService
    {
        [OperationContract(Action = "wcf/ExplorerTimeMachineService/GetAllSharePoints", ReplyAction = "wcf/ExplorerTimeMachineService/GetAllSharePointsResponse")]
        [FaultContract(typeof(ErrorInfo), Action = "wcf/ExplorerTimeMachineService/GetAllSharePointsErrorInfoFault", Name = "ErrorInfo")]
        SharePoint[] GetAllSharePoints(string sessionId);

        [OperationContract(Action = "wcf/ExplorerTimeMachineService/GetArchiveContents", ReplyAction = "wcf/ExplorerTimeMachineService/GetArchiveContentsResponse")]
        [FaultContract(typeof(ErrorInfo), Action = "wcf/ExplorerTimeMachineService/GetArchiveContentsErrorInfoFault", Name = "ErrorInfo")]
        ArchiveContent[] GetArchiveContents(string sessionId, string sharePointId, string folderFullPath, DateTime time, string sortKey, string sortOrder, int offset, int limit);

        [OperationContract(Action = "wcf/ExplorerTimeMachineService/GetArchiveFileVersions", ReplyAction = "wcf/ExplorerTimeMachineService/GetArchiveFileVersionsResponse")]
        [FaultContract(typeof(ErrorInfo), Action = "wcf/ExplorerTimeMachineService/GetArchiveFileVersionsErrorInfoFault", Name = "ErrorInfo")]
        ArchiveContent[] GetArchiveFileVersions(string sessionId, string sharePointId, string contentId, string fileFullPath, int offset, int limit);

        [OperationContract(Action = "wcf/ExplorerTimeMachineService/GetArchiveFileData", ReplyAction = "wcf/ExplorerTimeMachineService/GetArchiveFileDataResponse")]
        [FaultContract(typeof(ErrorInfo), Action = "wcf/ExplorerTimeMachineService/GetArchiveFileDataErrorInfoFault", Name = "ErrorInfo")]
        FileData GetArchiveFileData(GetArchiveFileDataRequest request);
    }

    /// <summary>
    /// 共有ポイント
    /// </summary>
    [DataContract(Name = "SharePoint", Namespace = "wcf")]
    public class SharePoint
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string ServerDisplayName { get; set; }
    }

    /// <summary>
    /// アーカイブ内のファイルまたはフォルダー
    /// </summary>
    [DataContract(Name = "ArchiveContent", Namespace = "wcf")]
    public class ArchiveContent
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool IsFolder { get; set; }

        [DataMember]
        public long Size { get; set; }

        [DataMember]
        public DateTime BackupDate { get; set; }

        [DataMember]
        public DateTime UpdateDate { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public bool IsOSProtected { get; set; }
    }

    /// <summary>
    /// ファイルデータ取得要求
    /// </summary>
    [DataContract(Name = "GetArchiveFileDataRequest", Namespace = "wcf")]
    public class GetArchiveFileDataRequest
    {
        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public string SharePointId { get; set; }

        [DataMember]
        public string ContentId { get; set; }

        [DataMember]
        public string FileFullPath { get; set; }

        [DataMember]
        public long Offset { get; set; }

        [DataMember]
        public int Length { get; set; }
    }

    /// <summary>
    /// ファイルデータ (一部分)
    /// </summary>
    [DataContract(Name = "FileData", Namespace = "wcf")]
    public class FileData
    {
        [DataMember]
        public byte[] Data { get; set; }

        [DataMember]
        public long FileSize { get; set; }
    }

    /// <summary>
    /// エラー情報 (both services' fault detail)
    /// </summary>
    [DataContract(Name = "ErrorInfo", Namespace = "wcf")]
    public class ErrorInfo
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
