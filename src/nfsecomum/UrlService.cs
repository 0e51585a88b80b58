namespace nfsecomum.NFSe
{
	public class UrlService
	{
		/// <summary>
		/// The address in appSettings under "codigoMunicipio.servico"; without one, the proxy's own
		/// default Url.
		/// </summary>
		static public string getEnderecoWebService(int codigoMunicipio, bool homologacao, System.Type proxy, string servico)
		{
			// Read from the file: under Mono, ConfigurationManager.AppSettings comes back empty once a
			// SOAP proxy has been created.
			var configuracao = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
			var endereco = configuracao.AppSettings.Settings[codigoMunicipio + "." + servico];
			if (endereco != null && !string.IsNullOrEmpty(endereco.Value))
				return endereco.Value;
			return ((System.Web.Services.Protocols.SoapHttpClientProtocol)System.Activator.CreateInstance(proxy)).Url;
		}
	}
}
