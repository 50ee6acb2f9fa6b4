/*
 * Provides create, read, update and delete operations on InstanceType records, handing them to
 * callers wrapped in InstanceTypeView. Each public method opens its own session from the injected
 * factory, so no session or entity state is kept between calls. Writes validate first. Create and
 * update reject a missing view or an ApiName already used by another record. Delete rejects a
 * missing record or one still referenced by cloud blueprints. Every failure is raised as a
 * ServiceValidationException carrying a single localized message.
 */
using System;
using System.Linq;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.AmazonWSModel;
using System.Linq.Expressions;
using WellaNor.Web.Common.Resources;
using System.Globalization;

namespace WellaNor.Web.Common.Services
{
    public class InstanceTypeService : IInstanceTypeService
    {
        public InstanceTypeService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        /// <summary>
        /// Projects every InstanceType from the repository's full query into an InstanceTypeView
        /// and returns the server-backed collection that Project produces, not a materialized list.
        /// </summary>
        public virtual IServerBackedCollection<InstanceTypeView> GetAllInstanceTypes()
        {
            var session = SessionFactory.CreateSession();
            
            return session.GetRepository<InstanceType>()
                          .GetAll()
                          .Project(it => new InstanceTypeView(it));
        }

        /// <summary>
        /// A null id yields a view over a new, unsaved InstanceType to start a creation from. A
        /// non-null id that matches no record returns null, which the validators later report as
        /// CannotFindInstanceType.
        /// </summary>
        public virtual InstanceTypeView GetInstanceType(int? instanceTypeId)
        {
            if (instanceTypeId == null)
            {
                return new InstanceTypeView(new InstanceType());
            }

            var session = SessionFactory.CreateSession();
            var instanceType = session.GetRepository<InstanceType>().GetById(instanceTypeId.Value);

            if (instanceType != null)
            {
                return new InstanceTypeView(instanceType);
            }

            return null;
        }

        public virtual void CreateInstanceType(InstanceTypeView instanceTypeView)
        {
            ValidateInstanceType(instanceTypeView);

            var session = SessionFactory.CreateSession();
            session.GetRepository<InstanceType>().Add(instanceTypeView.InstanceType);
            session.Save();
        }

        public virtual void UpdateInstanceType(InstanceTypeView instanceTypeView)
        {
            ValidateInstanceType(instanceTypeView);

            var session = SessionFactory.CreateSession();
            session.GetRepository<InstanceType>().Update(instanceTypeView.InstanceType);
            session.Save();
        }

        /// <summary>
        /// The int id reaches GetInstanceType as a non-null int?, so it never takes the
        /// blank-entity branch. An unknown id gives null, which ValidateDeleteInstanceType rejects
        /// before any Delete call.
        /// </summary>
        public virtual void DeleteInstanceType(int instanceTypeId)
        {
            var instanceTypeView = GetInstanceType(instanceTypeId);
            ValidateDeleteInstanceType(instanceTypeView);

            var session = SessionFactory.CreateSession();
            session.GetRepository<InstanceType>().Delete(instanceTypeView.InstanceType);
            session.Save();
        }

        /// <summary>
        /// Shared guard for create, update and delete: it rejects a null view or a view whose
        /// wrapped InstanceType is null, so later code can dereference both.
        /// </summary>
        private static void ValidateInstanceTypeExistence(InstanceTypeView instanceTypeView)
        {
            if (instanceTypeView == null || instanceTypeView.InstanceType == null)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new string[] { ValidationMessages.CannotFindInstanceType },
                };
            }
        }

        /// <summary>
        /// ApiName uniqueness is checked case-insensitively and excludes the view's own
        /// InstanceTypeId. For example, with an existing record named m1.small with Id 3, saving
        /// ApiName M1.SMALL with InstanceTypeId 5 throws NameAlreadyInUse. The same name with
        /// InstanceTypeId 3 passes, because that record is skipped as itself.
        /// </summary>
        private void ValidateInstanceType(InstanceTypeView instanceTypeView)
        {
            ValidateInstanceTypeExistence(instanceTypeView);

            var session = SessionFactory.CreateSession();
            var instanceType = session.GetRepository<InstanceType>()
                                      .GetAll()
                                      .Filter(it => it.ApiName.Equals(instanceTypeView.ApiName, StringComparison.InvariantCultureIgnoreCase) 
                                              && it.Id != instanceTypeView.InstanceTypeId)
                                      .FirstOrDefault();

            if (instanceType != null)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new string[] { ValidationMessages.NameAlreadyInUse },
                };
            }
        }

        private void ValidateDeleteInstanceType(InstanceTypeView instanceTypeView)
        {
            ValidateInstanceTypeExistence(instanceTypeView);
            
            var session = SessionFactory.CreateSession();
            // CloudBlueprints is expanded on the query so that the loaded entity carries its
            // blueprints and their count can be read below.
            var instanceType = session.GetRepository<InstanceType>()
                                      .GetAll()
                                      .Expand(it => it.CloudBlueprints)
                                      .Filter(it => it.Id == instanceTypeView.InstanceTypeId)
                                      .FirstOrDefault();

            // A record the query no longer finds counts as zero blueprints and is not blocked
            // here. With, say, 2 blueprints, the message is formatted with 2 and the deletion is
            // refused.
            Int32 cloudBlueprints = instanceType != null  ? instanceType.CloudBlueprints.Count : 0;
            
            if (cloudBlueprints > 0)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new string[] { 
                        String.Format(CultureInfo.CurrentCulture, ValidationMessages.CannotDeleteInstanceType, cloudBlueprints) 
                    },
                };
            }
        }
    }
}
