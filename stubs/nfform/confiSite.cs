// Stand-in for the settings of the host program that loads this plug-in; the host sets them.
namespace nfform
{
	public class confiSite
	{
		// When true, the lot's XML was set by hand and is signed with the certificate of identificacao.
		static public bool xmlmanualmente;
		static public string identificacao = "";
	}
}
