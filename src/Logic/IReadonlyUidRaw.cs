/*
 * Exposes a raw UID string through a single read-only property.
 */
namespace RenraVia.Logic
{
	public interface IReadonlyUidRaw
	{
		string UidRaw { get; }
	}
}
