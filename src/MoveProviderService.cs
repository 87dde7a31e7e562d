/*
 * Holds one move provider; setting Provider replaces the earlier one, which starts null.
 */
namespace Connectivity.Explorer.Document
{
	#region MoveProviderService

	public class MoveProviderService : IMoveProviderService
	{
		IMoveProvider m_moveProvider = null;

		public IMoveProvider Provider
		{
			get { return m_moveProvider; }
			set { m_moveProvider = value; }
		}
	}
	#endregion
}
