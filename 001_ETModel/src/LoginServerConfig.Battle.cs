namespace ETModel
{
    public partial class LoginServerConfig
    {
        /// <summary>
        /// The login server's outer address as the dist server hands it to clients: encrypted,
        /// as the other addresses and domains they get (Security.Encrypt64).
        /// </summary>
        public string EncryptAddress => Security.Encrypt64(this.OuterAddress);
    }
}
