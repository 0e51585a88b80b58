using System.Security.Cryptography.X509Certificates;

namespace nfsecomum
{
	public class Certificados
	{
		/// <summary>
		/// The first certificate in the current user's personal store whose subject holds the CNPJ.
		/// </summary>
		public X509Certificate2 ObterCertificadoSEFAZCnpj(string cnpj)
		{
			var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.ReadOnly);
			try {
				foreach (var certificado in store.Certificates) {
					if (certificado.Subject.Contains(cnpj))
						return certificado;
				}
			}
			finally {
				store.Close();
			}
			throw new System.Exception("Nenhum certificado do CNPJ " + cnpj + " no repositório pessoal do usuário");
		}
	}
}
