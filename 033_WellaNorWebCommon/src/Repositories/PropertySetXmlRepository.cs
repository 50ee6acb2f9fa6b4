using System;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents an PropertySetXml repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class PropertySetXmlRepository : BaseRepository<PropertySetXml, ManagementModelEntities>, IRepository<PropertySetXml>
    {
        public PropertySetXmlRepository(IBusinessSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns an PropertySetXml given its id
        /// </summary>
        /// <param name="id">The id of the PropertySetXml</param>
        /// <returns>The PropertySetXml as a PropertySetXml type</returns>
        public override PropertySetXml GetById(object id)
        {
            // Only a boxed Guid matches; any other id type returns null without a query.
            var guidId = id as Guid?;

            return (!guidId.HasValue) ? null :
                GetAll().Filter(p => p.PropertySetID == guidId.Value)
                .FirstOrDefault();
        }
    }
}
