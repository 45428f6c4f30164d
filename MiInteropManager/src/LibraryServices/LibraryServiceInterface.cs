namespace TeltaTro.MelsaNex.LibraryServices {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://www.lanvario.com/mimgr/library/ws/v1", ConfigurationName="TeltaTro.MelsaNex.Library" +
    "Services.LibraryServiceInterface")]
public interface LibraryServiceInterface {
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    getCapabilitiesResponse1 getCapabilities(getCapabilitiesRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BegingetCapabilities(getCapabilitiesRequest1 request, System.AsyncCallback callback, object asyncState);
    
    getCapabilitiesResponse1 EndgetCapabilities(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    insertRecordResponse1 insertRecord(insertRecordRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BegininsertRecord(insertRecordRequest1 request, System.AsyncCallback callback, object asyncState);
    
    insertRecordResponse1 EndinsertRecord(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    updateRecordResponse1 updateRecord(updateRecordRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BeginupdateRecord(updateRecordRequest1 request, System.AsyncCallback callback, object asyncState);
    
    updateRecordResponse1 EndupdateRecord(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    updateRecordByIdResponse1 updateRecordById(updateRecordByIdRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BeginupdateRecordById(updateRecordByIdRequest1 request, System.AsyncCallback callback, object asyncState);
    
    updateRecordByIdResponse1 EndupdateRecordById(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    isManagedResponse1 isManaged(isManagedRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BeginisManaged(isManagedRequest1 request, System.AsyncCallback callback, object asyncState);
    
    isManagedResponse1 EndisManaged(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    getCatalogsResponse1 getCatalogs(getCatalogsRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BegingetCatalogs(getCatalogsRequest1 request, System.AsyncCallback callback, object asyncState);
    
    getCatalogsResponse1 EndgetCatalogs(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    getRecordResponse1 getRecord(getRecordRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BegingetRecord(getRecordRequest1 request, System.AsyncCallback callback, object asyncState);
    
    getRecordResponse1 EndgetRecord(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    listFolderEntriesResponse1 listFolderEntries(listFolderEntriesRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BeginlistFolderEntries(listFolderEntriesRequest1 request, System.AsyncCallback callback, object asyncState);
    
    listFolderEntriesResponse1 EndlistFolderEntries(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    getNamedResourceResponse1 getNamedResource(getNamedResourceRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BegingetNamedResource(getNamedResourceRequest1 request, System.AsyncCallback callback, object asyncState);
    
    getNamedResourceResponse1 EndgetNamedResource(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    getNamedResourceResponse1 getNamedResourceById(getNamedResourceByIdRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BegingetNamedResourceById(getNamedResourceByIdRequest1 request, System.AsyncCallback callback, object asyncState);
    
    getNamedResourceResponse1 EndgetNamedResourceById(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    uploadDataResponse uploadData(uploadDataRequest request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BeginuploadData(uploadDataRequest request, System.AsyncCallback callback, object asyncState);
    
    uploadDataResponse EnduploadData(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    isDataSourceLocationReadOnlyResponse1 isDataSourceLocationReadOnly(isDataSourceLocationReadOnlyRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BeginisDataSourceLocationReadOnly(isDataSourceLocationReadOnlyRequest1 request, System.AsyncCallback callback, object asyncState);
    
    isDataSourceLocationReadOnlyResponse1 EndisDataSourceLocationReadOnly(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    canEditMetadataResponse1 canEditMetadata(canEditMetadataRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BegincanEditMetadata(canEditMetadataRequest1 request, System.AsyncCallback callback, object asyncState);
    
    canEditMetadataResponse1 EndcanEditMetadata(System.IAsyncResult result);
    
    [System.ServiceModel.FaultContractAttribute(typeof(TeltaTroManagerException), Action="", Name="TeltaTroManagerException", Namespace="http://www.vendor.example/mimgr/library/v1")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Response))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    isHarvestedFileResponse1 isHarvestedFile(isHarvestedFileRequest1 request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="", ReplyAction="*")]
    System.IAsyncResult BeginisHarvestedFile(isHarvestedFileRequest1 request, System.AsyncCallback callback, object asyncState);
    
    isHarvestedFileResponse1 EndisHarvestedFile(System.IAsyncResult result);
}

    /// <summary>A delegate for raising an exception.</summary>
    /// <param name="exc">A System.Exception object containing related information.</param>
    public delegate void callback_OnException(System.Exception exc);
}
