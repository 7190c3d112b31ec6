/*
 * Extends IObject with a readable and writable integer Order.
 */
using telrara.Utils;
namespace telrara.Objects
{
	public interface IOrderedObject : IObject
	{
		int Order { get; set; }
	}
}
