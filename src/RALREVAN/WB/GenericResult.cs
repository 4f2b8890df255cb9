namespace RALREVAN.WB
{
    /// <summary>
    /// Response codes of the account requests: Ok is the server's success code; the server
    /// answers an association with DetectedDuplicateUserData, and the other world's data, when
    /// the social account already owns another world.
    /// </summary>
    public enum GenericResult
    {
        Ok = 0,
        DetectedDuplicateUserData = 10
    }
}
