using System;
using WellaNor.Web.Common.Refactoring.Models;

namespace WellaNor.Web.Common.Refactoring.Logic
{
	/// <summary>
	/// Interface types are the platforms the product supports; they are listed, not changed.
	/// </summary>
	public partial class InterfaceTypeLogic
	{
		public void Create( InterfaceTypeInputModel item )
		{
			throw new NotSupportedException();
		}

		public void Update( InterfaceTypeInputModel item )
		{
			throw new NotSupportedException();
		}

		public void Delete( InterfaceTypeInputModel item )
		{
			throw new NotSupportedException();
		}
	}
}
