namespace TeltaTro.MelsaNex.LibraryServices {
    using System.Xml.Serialization;
    using System.ServiceModel;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LibraryServiceInterfaceClient : System.ServiceModel.ClientBase<LibraryServiceInterface>, LibraryServiceInterface {
        
        public LibraryServiceInterfaceClient() {
        }
        
        public LibraryServiceInterfaceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LibraryServiceInterfaceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LibraryServiceInterfaceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LibraryServiceInterfaceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.getCapabilitiesResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.getCapabilities(TeltaTro.MelsaNex.LibraryServices.getCapabilitiesRequest1 request) {
            return base.Channel.getCapabilities(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.GetCapabilitiesResponse getCapabilities(TeltaTro.MelsaNex.LibraryServices.GetCapabilitiesRequest GetCapabilitiesRequest) {
            TeltaTro.MelsaNex.LibraryServices.getCapabilitiesRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.getCapabilitiesRequest1();
            inValue.GetCapabilitiesRequest = GetCapabilitiesRequest;
            TeltaTro.MelsaNex.LibraryServices.getCapabilitiesResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).getCapabilities(inValue);
            return retVal.GetCapabilitiesResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BegingetCapabilities(TeltaTro.MelsaNex.LibraryServices.getCapabilitiesRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetCapabilities(request, callback, asyncState);
        }
        
        public System.IAsyncResult BegingetCapabilities(TeltaTro.MelsaNex.LibraryServices.GetCapabilitiesRequest GetCapabilitiesRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.getCapabilitiesRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.getCapabilitiesRequest1();
            inValue.GetCapabilitiesRequest = GetCapabilitiesRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BegingetCapabilities(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.getCapabilitiesResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndgetCapabilities(System.IAsyncResult result) {
            return base.Channel.EndgetCapabilities(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.GetCapabilitiesResponse EndgetCapabilities(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.getCapabilitiesResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndgetCapabilities(result);
            return retVal.GetCapabilitiesResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.insertRecordResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.insertRecord(TeltaTro.MelsaNex.LibraryServices.insertRecordRequest1 request) {
            return base.Channel.insertRecord(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.InsertRecordResponse insertRecord(TeltaTro.MelsaNex.LibraryServices.InsertRecordRequest InsertRecordRequest) {
            TeltaTro.MelsaNex.LibraryServices.insertRecordRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.insertRecordRequest1();
            inValue.InsertRecordRequest = InsertRecordRequest;
            TeltaTro.MelsaNex.LibraryServices.insertRecordResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).insertRecord(inValue);
            return retVal.InsertRecordResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BegininsertRecord(TeltaTro.MelsaNex.LibraryServices.insertRecordRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegininsertRecord(request, callback, asyncState);
        }
        
        public System.IAsyncResult BegininsertRecord(TeltaTro.MelsaNex.LibraryServices.InsertRecordRequest InsertRecordRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.insertRecordRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.insertRecordRequest1();
            inValue.InsertRecordRequest = InsertRecordRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BegininsertRecord(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.insertRecordResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndinsertRecord(System.IAsyncResult result) {
            return base.Channel.EndinsertRecord(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.InsertRecordResponse EndinsertRecord(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.insertRecordResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndinsertRecord(result);
            return retVal.InsertRecordResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.updateRecordResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.updateRecord(TeltaTro.MelsaNex.LibraryServices.updateRecordRequest1 request) {
            return base.Channel.updateRecord(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.UpdateRecordResponse updateRecord(TeltaTro.MelsaNex.LibraryServices.UpdateRecordRequest UpdateRecordRequest) {
            TeltaTro.MelsaNex.LibraryServices.updateRecordRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.updateRecordRequest1();
            inValue.UpdateRecordRequest = UpdateRecordRequest;
            TeltaTro.MelsaNex.LibraryServices.updateRecordResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).updateRecord(inValue);
            return retVal.UpdateRecordResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BeginupdateRecord(TeltaTro.MelsaNex.LibraryServices.updateRecordRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginupdateRecord(request, callback, asyncState);
        }
        
        public System.IAsyncResult BeginupdateRecord(TeltaTro.MelsaNex.LibraryServices.UpdateRecordRequest UpdateRecordRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.updateRecordRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.updateRecordRequest1();
            inValue.UpdateRecordRequest = UpdateRecordRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BeginupdateRecord(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.updateRecordResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndupdateRecord(System.IAsyncResult result) {
            return base.Channel.EndupdateRecord(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.UpdateRecordResponse EndupdateRecord(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.updateRecordResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndupdateRecord(result);
            return retVal.UpdateRecordResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.updateRecordByIdResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.updateRecordById(TeltaTro.MelsaNex.LibraryServices.updateRecordByIdRequest1 request) {
            return base.Channel.updateRecordById(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.UpdateRecordByIdResponse updateRecordById(TeltaTro.MelsaNex.LibraryServices.UpdateRecordByIdRequest UpdateRecordByIdRequest) {
            TeltaTro.MelsaNex.LibraryServices.updateRecordByIdRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.updateRecordByIdRequest1();
            inValue.UpdateRecordByIdRequest = UpdateRecordByIdRequest;
            TeltaTro.MelsaNex.LibraryServices.updateRecordByIdResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).updateRecordById(inValue);
            return retVal.UpdateRecordByIdResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BeginupdateRecordById(TeltaTro.MelsaNex.LibraryServices.updateRecordByIdRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginupdateRecordById(request, callback, asyncState);
        }
        
        public System.IAsyncResult BeginupdateRecordById(TeltaTro.MelsaNex.LibraryServices.UpdateRecordByIdRequest UpdateRecordByIdRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.updateRecordByIdRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.updateRecordByIdRequest1();
            inValue.UpdateRecordByIdRequest = UpdateRecordByIdRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BeginupdateRecordById(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.updateRecordByIdResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndupdateRecordById(System.IAsyncResult result) {
            return base.Channel.EndupdateRecordById(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.UpdateRecordByIdResponse EndupdateRecordById(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.updateRecordByIdResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndupdateRecordById(result);
            return retVal.UpdateRecordByIdResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.isManagedResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.isManaged(TeltaTro.MelsaNex.LibraryServices.isManagedRequest1 request) {
            return base.Channel.isManaged(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.IsManagedResponse isManaged(TeltaTro.MelsaNex.LibraryServices.IsManagedRequest IsManagedRequest) {
            TeltaTro.MelsaNex.LibraryServices.isManagedRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.isManagedRequest1();
            inValue.IsManagedRequest = IsManagedRequest;
            TeltaTro.MelsaNex.LibraryServices.isManagedResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).isManaged(inValue);
            return retVal.IsManagedResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BeginisManaged(TeltaTro.MelsaNex.LibraryServices.isManagedRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginisManaged(request, callback, asyncState);
        }
        
        public System.IAsyncResult BeginisManaged(TeltaTro.MelsaNex.LibraryServices.IsManagedRequest IsManagedRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.isManagedRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.isManagedRequest1();
            inValue.IsManagedRequest = IsManagedRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BeginisManaged(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.isManagedResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndisManaged(System.IAsyncResult result) {
            return base.Channel.EndisManaged(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.IsManagedResponse EndisManaged(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.isManagedResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndisManaged(result);
            return retVal.IsManagedResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.getCatalogsResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.getCatalogs(TeltaTro.MelsaNex.LibraryServices.getCatalogsRequest1 request) {
            return base.Channel.getCatalogs(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.GetCatalogsResponse getCatalogs(TeltaTro.MelsaNex.LibraryServices.GetCatalogsRequest GetCatalogsRequest) {
            TeltaTro.MelsaNex.LibraryServices.getCatalogsRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.getCatalogsRequest1();
            inValue.GetCatalogsRequest = GetCatalogsRequest;
            TeltaTro.MelsaNex.LibraryServices.getCatalogsResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).getCatalogs(inValue);
            return retVal.GetCatalogsResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BegingetCatalogs(TeltaTro.MelsaNex.LibraryServices.getCatalogsRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetCatalogs(request, callback, asyncState);
        }
        
        public System.IAsyncResult BegingetCatalogs(TeltaTro.MelsaNex.LibraryServices.GetCatalogsRequest GetCatalogsRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.getCatalogsRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.getCatalogsRequest1();
            inValue.GetCatalogsRequest = GetCatalogsRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BegingetCatalogs(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.getCatalogsResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndgetCatalogs(System.IAsyncResult result) {
            return base.Channel.EndgetCatalogs(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.GetCatalogsResponse EndgetCatalogs(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.getCatalogsResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndgetCatalogs(result);
            return retVal.GetCatalogsResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.getRecordResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.getRecord(TeltaTro.MelsaNex.LibraryServices.getRecordRequest1 request) {
            return base.Channel.getRecord(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.GetRecordResponse getRecord(TeltaTro.MelsaNex.LibraryServices.GetRecordRequest GetRecordRequest) {
            TeltaTro.MelsaNex.LibraryServices.getRecordRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.getRecordRequest1();
            inValue.GetRecordRequest = GetRecordRequest;
            TeltaTro.MelsaNex.LibraryServices.getRecordResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).getRecord(inValue);
            return retVal.GetRecordResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BegingetRecord(TeltaTro.MelsaNex.LibraryServices.getRecordRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetRecord(request, callback, asyncState);
        }
        
        public System.IAsyncResult BegingetRecord(TeltaTro.MelsaNex.LibraryServices.GetRecordRequest GetRecordRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.getRecordRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.getRecordRequest1();
            inValue.GetRecordRequest = GetRecordRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BegingetRecord(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.getRecordResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndgetRecord(System.IAsyncResult result) {
            return base.Channel.EndgetRecord(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.GetRecordResponse EndgetRecord(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.getRecordResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndgetRecord(result);
            return retVal.GetRecordResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.listFolderEntriesResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.listFolderEntries(TeltaTro.MelsaNex.LibraryServices.listFolderEntriesRequest1 request) {
            return base.Channel.listFolderEntries(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.ListFolderEntriesResponse listFolderEntries(TeltaTro.MelsaNex.LibraryServices.ListFolderEntriesRequest ListFolderEntriesRequest) {
            TeltaTro.MelsaNex.LibraryServices.listFolderEntriesRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.listFolderEntriesRequest1();
            inValue.ListFolderEntriesRequest = ListFolderEntriesRequest;
            TeltaTro.MelsaNex.LibraryServices.listFolderEntriesResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).listFolderEntries(inValue);
            return retVal.ListFolderEntriesResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BeginlistFolderEntries(TeltaTro.MelsaNex.LibraryServices.listFolderEntriesRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginlistFolderEntries(request, callback, asyncState);
        }
        
        public System.IAsyncResult BeginlistFolderEntries(TeltaTro.MelsaNex.LibraryServices.ListFolderEntriesRequest ListFolderEntriesRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.listFolderEntriesRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.listFolderEntriesRequest1();
            inValue.ListFolderEntriesRequest = ListFolderEntriesRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BeginlistFolderEntries(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.listFolderEntriesResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndlistFolderEntries(System.IAsyncResult result) {
            return base.Channel.EndlistFolderEntries(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.ListFolderEntriesResponse EndlistFolderEntries(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.listFolderEntriesResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndlistFolderEntries(result);
            return retVal.ListFolderEntriesResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.getNamedResourceResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.getNamedResource(TeltaTro.MelsaNex.LibraryServices.getNamedResourceRequest1 request) {
            return base.Channel.getNamedResource(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.GetNamedResourceResponse getNamedResource(TeltaTro.MelsaNex.LibraryServices.GetNamedResourceRequest GetNamedResourceRequest) {
            TeltaTro.MelsaNex.LibraryServices.getNamedResourceRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.getNamedResourceRequest1();
            inValue.GetNamedResourceRequest = GetNamedResourceRequest;
            TeltaTro.MelsaNex.LibraryServices.getNamedResourceResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).getNamedResource(inValue);
            return retVal.GetNamedResourceResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BegingetNamedResource(TeltaTro.MelsaNex.LibraryServices.getNamedResourceRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetNamedResource(request, callback, asyncState);
        }
        
        public System.IAsyncResult BegingetNamedResource(TeltaTro.MelsaNex.LibraryServices.GetNamedResourceRequest GetNamedResourceRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.getNamedResourceRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.getNamedResourceRequest1();
            inValue.GetNamedResourceRequest = GetNamedResourceRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BegingetNamedResource(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.getNamedResourceResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndgetNamedResource(System.IAsyncResult result) {
            return base.Channel.EndgetNamedResource(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.GetNamedResourceResponse EndgetNamedResource(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.getNamedResourceResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndgetNamedResource(result);
            return retVal.GetNamedResourceResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.getNamedResourceResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.getNamedResourceById(TeltaTro.MelsaNex.LibraryServices.getNamedResourceByIdRequest1 request) {
            return base.Channel.getNamedResourceById(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.GetNamedResourceResponse getNamedResourceById(TeltaTro.MelsaNex.LibraryServices.GetNamedResourceByIdRequest GetNamedResourceByIdRequest) {
            TeltaTro.MelsaNex.LibraryServices.getNamedResourceByIdRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.getNamedResourceByIdRequest1();
            inValue.GetNamedResourceByIdRequest = GetNamedResourceByIdRequest;
            TeltaTro.MelsaNex.LibraryServices.getNamedResourceResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).getNamedResourceById(inValue);
            return retVal.GetNamedResourceResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BegingetNamedResourceById(TeltaTro.MelsaNex.LibraryServices.getNamedResourceByIdRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetNamedResourceById(request, callback, asyncState);
        }
        
        public System.IAsyncResult BegingetNamedResourceById(TeltaTro.MelsaNex.LibraryServices.GetNamedResourceByIdRequest GetNamedResourceByIdRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.getNamedResourceByIdRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.getNamedResourceByIdRequest1();
            inValue.GetNamedResourceByIdRequest = GetNamedResourceByIdRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BegingetNamedResourceById(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.getNamedResourceResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndgetNamedResourceById(System.IAsyncResult result) {
            return base.Channel.EndgetNamedResourceById(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.GetNamedResourceResponse EndgetNamedResourceById(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.getNamedResourceResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndgetNamedResourceById(result);
            return retVal.GetNamedResourceResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.uploadDataResponse TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.uploadData(TeltaTro.MelsaNex.LibraryServices.uploadDataRequest request) {
            return base.Channel.uploadData(request);
        }
        
        public bool uploadData(string UploadDataLocation, byte[] Data, out int InsertedRecords, out int UpdatedRecords, out int SkippedRecords) {
            TeltaTro.MelsaNex.LibraryServices.uploadDataRequest inValue = new TeltaTro.MelsaNex.LibraryServices.uploadDataRequest();
            inValue.UploadDataLocation = UploadDataLocation;
            inValue.Data = Data;
            TeltaTro.MelsaNex.LibraryServices.uploadDataResponse retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).uploadData(inValue);
            InsertedRecords = retVal.InsertedRecords;
            UpdatedRecords = retVal.UpdatedRecords;
            SkippedRecords = retVal.SkippedRecords;
            return retVal.Status;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BeginuploadData(TeltaTro.MelsaNex.LibraryServices.uploadDataRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginuploadData(request, callback, asyncState);
        }
        
        public System.IAsyncResult BeginuploadData(string UploadDataLocation, byte[] Data, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.uploadDataRequest inValue = new TeltaTro.MelsaNex.LibraryServices.uploadDataRequest();
            inValue.UploadDataLocation = UploadDataLocation;
            inValue.Data = Data;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BeginuploadData(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.uploadDataResponse TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EnduploadData(System.IAsyncResult result) {
            return base.Channel.EnduploadData(result);
        }
        
        public bool EnduploadData(System.IAsyncResult result, out int InsertedRecords, out int UpdatedRecords, out int SkippedRecords) {
            TeltaTro.MelsaNex.LibraryServices.uploadDataResponse retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EnduploadData(result);
            InsertedRecords = retVal.InsertedRecords;
            UpdatedRecords = retVal.UpdatedRecords;
            SkippedRecords = retVal.SkippedRecords;
            return retVal.Status;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.isDataSourceLocationReadOnlyResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.isDataSourceLocationReadOnly(TeltaTro.MelsaNex.LibraryServices.isDataSourceLocationReadOnlyRequest1 request) {
            return base.Channel.isDataSourceLocationReadOnly(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.IsDataSourceLocationReadOnlyResponse isDataSourceLocationReadOnly(TeltaTro.MelsaNex.LibraryServices.IsDataSourceLocationReadOnlyRequest IsDataSourceLocationReadOnlyRequest) {
            TeltaTro.MelsaNex.LibraryServices.isDataSourceLocationReadOnlyRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.isDataSourceLocationReadOnlyRequest1();
            inValue.IsDataSourceLocationReadOnlyRequest = IsDataSourceLocationReadOnlyRequest;
            TeltaTro.MelsaNex.LibraryServices.isDataSourceLocationReadOnlyResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).isDataSourceLocationReadOnly(inValue);
            return retVal.IsDataSourceLocationReadOnlyResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BeginisDataSourceLocationReadOnly(TeltaTro.MelsaNex.LibraryServices.isDataSourceLocationReadOnlyRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginisDataSourceLocationReadOnly(request, callback, asyncState);
        }
        
        public System.IAsyncResult BeginisDataSourceLocationReadOnly(TeltaTro.MelsaNex.LibraryServices.IsDataSourceLocationReadOnlyRequest IsDataSourceLocationReadOnlyRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.isDataSourceLocationReadOnlyRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.isDataSourceLocationReadOnlyRequest1();
            inValue.IsDataSourceLocationReadOnlyRequest = IsDataSourceLocationReadOnlyRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BeginisDataSourceLocationReadOnly(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.isDataSourceLocationReadOnlyResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndisDataSourceLocationReadOnly(System.IAsyncResult result) {
            return base.Channel.EndisDataSourceLocationReadOnly(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.IsDataSourceLocationReadOnlyResponse EndisDataSourceLocationReadOnly(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.isDataSourceLocationReadOnlyResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndisDataSourceLocationReadOnly(result);
            return retVal.IsDataSourceLocationReadOnlyResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.canEditMetadataResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.canEditMetadata(TeltaTro.MelsaNex.LibraryServices.canEditMetadataRequest1 request) {
            return base.Channel.canEditMetadata(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.CanEditMetadataResponse canEditMetadata(TeltaTro.MelsaNex.LibraryServices.CanEditMetadataRequest CanEditMetadataRequest) {
            TeltaTro.MelsaNex.LibraryServices.canEditMetadataRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.canEditMetadataRequest1();
            inValue.CanEditMetadataRequest = CanEditMetadataRequest;
            TeltaTro.MelsaNex.LibraryServices.canEditMetadataResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).canEditMetadata(inValue);
            return retVal.CanEditMetadataResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BegincanEditMetadata(TeltaTro.MelsaNex.LibraryServices.canEditMetadataRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegincanEditMetadata(request, callback, asyncState);
        }
        
        public System.IAsyncResult BegincanEditMetadata(TeltaTro.MelsaNex.LibraryServices.CanEditMetadataRequest CanEditMetadataRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.canEditMetadataRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.canEditMetadataRequest1();
            inValue.CanEditMetadataRequest = CanEditMetadataRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BegincanEditMetadata(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.canEditMetadataResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndcanEditMetadata(System.IAsyncResult result) {
            return base.Channel.EndcanEditMetadata(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.CanEditMetadataResponse EndcanEditMetadata(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.canEditMetadataResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndcanEditMetadata(result);
            return retVal.CanEditMetadataResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.isHarvestedFileResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.isHarvestedFile(TeltaTro.MelsaNex.LibraryServices.isHarvestedFileRequest1 request) {
            return base.Channel.isHarvestedFile(request);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.IsHarvestedFileResponse isHarvestedFile(TeltaTro.MelsaNex.LibraryServices.IsHarvestedFileRequest IsHarvestedFileRequest) {
            TeltaTro.MelsaNex.LibraryServices.isHarvestedFileRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.isHarvestedFileRequest1();
            inValue.IsHarvestedFileRequest = IsHarvestedFileRequest;
            TeltaTro.MelsaNex.LibraryServices.isHarvestedFileResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).isHarvestedFile(inValue);
            return retVal.IsHarvestedFileResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.BeginisHarvestedFile(TeltaTro.MelsaNex.LibraryServices.isHarvestedFileRequest1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginisHarvestedFile(request, callback, asyncState);
        }
        
        public System.IAsyncResult BeginisHarvestedFile(TeltaTro.MelsaNex.LibraryServices.IsHarvestedFileRequest IsHarvestedFileRequest, System.AsyncCallback callback, object asyncState) {
            TeltaTro.MelsaNex.LibraryServices.isHarvestedFileRequest1 inValue = new TeltaTro.MelsaNex.LibraryServices.isHarvestedFileRequest1();
            inValue.IsHarvestedFileRequest = IsHarvestedFileRequest;
            return ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).BeginisHarvestedFile(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeltaTro.MelsaNex.LibraryServices.isHarvestedFileResponse1 TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface.EndisHarvestedFile(System.IAsyncResult result) {
            return base.Channel.EndisHarvestedFile(result);
        }
        
        public TeltaTro.MelsaNex.LibraryServices.IsHarvestedFileResponse EndisHarvestedFile(System.IAsyncResult result) {
            TeltaTro.MelsaNex.LibraryServices.isHarvestedFileResponse1 retVal = ((TeltaTro.MelsaNex.LibraryServices.LibraryServiceInterface)(this)).EndisHarvestedFile(result);
            return retVal.IsHarvestedFileResponse;
        }
    }
}
