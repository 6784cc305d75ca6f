using System;
using System.ServiceModel;

namespace KNmMLSECBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmMLSECWCF", SessionMode = SessionMode.Required)]
    public interface IKNmMLSECWCF
    {
        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmMLSECWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmMLSECWCF/AS_GetRecordsResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmMLSECWCF/AS_DataRequestResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmMLSECWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmMLSECWCF/AS_GetParamsResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmMLSECWCF/AS_RowRequestResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/AS_Execute", ReplyAction = "http://kactus/IKNmMLSECWCF/AS_ExecuteResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmMLSECWCF/ProgramLoginResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/Generic", ReplyAction = "http://kactus/IKNmMLSECWCF/GenericResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmMLSECWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmMLSECWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmMLSECWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmMLSECWCF/GenerarRMTResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmMLSECWCF/AsignaEmpresaResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContractAttribute(Action = "http://kactus/IKNmMLSECWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmMLSECWCF/EjecutarSQLResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
