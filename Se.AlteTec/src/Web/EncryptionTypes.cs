/*
 * Two encryption choices; None is zero, so it is the default value.
 */
namespace Se.AlteTec.Web
{
	public enum EncryptionTypes
	{
		None = 0,
		Standard = 1
	}
}
