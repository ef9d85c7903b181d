/*
 * Declares the read-only view of an account record: its IDs, status, size limits and usage, start
 * and end dates, certificate and encryption key flags, profile, bandwidth and restore
 * availability. UsedSize is the only property with a setter, so it is the one value callers can
 * update through this interface.
 */
using System;
using DalnoVan.WebService.BAService;

namespace DalnoVan.Common.Entities
{
    /// <summary>
    /// Declare the methods, properties and events that have to be defined for a Account Info object
    /// </summary>
    public interface IAccountInfo
    {
        int AccountInfoID { get; }
        int UserInfoID { get; }
        int Status { get; }
        bool Active { get; }
        long UsedSize { get; set; }
        int MaxSize { get; }
        string AccountTypeName { get; }
        int AccountType { get; }
        bool TrialUser { get; }
        int OwnerID { get; }
        string ChangedBy { get; }
        int HasCertificateKey { get; }
        bool CertificateKeyIsStored { get; }
        int MaxVersions { get; }
        DateTime StartDate { get; }
        DateTime EndDate { get; }
        Key ObjCertificateKey { get; }
        bool HasEncryptionKey { get; }
        bool FreeAccount { get; }
        UserProfileTypes UserProfile { get; }
        int MaxBandWidthUsage { get; }
        int Period { get; }
        bool IsRestoreActive { get; }
        
        bool IsValidateUnderCurrentWindowds();
    }
}
