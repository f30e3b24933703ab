/*
 * Result holder that a container's Load fills in; Error stays false on success.
 */
namespace Modding
{
    public class ModLoadState
    {
		public bool Error;
    	public string ErrorText;
    }
}
