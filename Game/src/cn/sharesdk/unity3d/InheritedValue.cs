/*
 * Holds one shared static instance, VALUE, of an otherwise empty class.
 */
namespace cn.sharesdk.unity3d
{
	public class InheritedValue
	{
		public static readonly InheritedValue VALUE = new InheritedValue ();

		public InheritedValue ()
		{
		}

	}
}
