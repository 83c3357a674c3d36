/*
 * Supplies a store's name, type and link, each as a string.
 */
namespace melritec.unity.pirates.store
{
	public interface IStoreParams
	{
		string GetStoreName();
		string GetStoreType();
		string GetStoreLink();
	}

}
