/*
 * Maps approval policies between the ApprovalPolicy store and the view and input models, opening a
 * fresh unit of work from the injected factory for every call. Reads wrap stored policies in
 * ApprovalPolicyViewModel and return null for an unknown id. Create, Update and Delete each turn
 * the input model into a new ApprovalPolicy through Convert, pass it to the repository and commit
 * in the same unit of work. The selected approval groups are not stored as separate rows; they are
 * serialized into the policy's XmlConfiguration string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using WellaNor.ManagementModel;
using VrmApprovalConfiguration = WellaNor.VMPS.Model.VrmApprovalConfiguration;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;
using CommonServiceLocator;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    public class ApprovalPolicyLogic : IBaseLogic<ApprovalPolicyViewModel, ApprovalPolicyInputModel>
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public ApprovalPolicyLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        #region IBaseLogic<ApprovalPolicyViewModel,ApprovalPolicyInputModel> Members

        /// <summary>
        /// The tasks argument is never read, and each stored policy is wrapped in an
        /// ApprovalPolicyViewModel.
        /// </summary>
        public IEnumerable<ApprovalPolicyViewModel> GetAll(params string[] tasks)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var policies = uow.GetRepository<ApprovalPolicy>().GetAll();
                return policies.Select(policy => new ApprovalPolicyViewModel(policy));
            }
        }

        public ApprovalPolicyViewModel GetById(object id)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var approvalPolicy = uow.GetRepository<ApprovalPolicy>().GetById(id);
                if (approvalPolicy == null)
                {
                    return null;
                }

                return new ApprovalPolicyViewModel(approvalPolicy);
            }
        }

        public void Create(ApprovalPolicyInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var policy = Convert(item);
                uow.GetRepository<ApprovalPolicy>().Create(policy);
                uow.Commit();
            }
        }

        public void Update(ApprovalPolicyInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var policy = Convert(item);
                uow.GetRepository<ApprovalPolicy>().Update(policy);
                uow.Commit();
            }
        }

        public void Delete(ApprovalPolicyInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Delete gets a newly built entity from the input, not one loaded from the
                // repository.
                var policy = Convert(item);
                uow.GetRepository<ApprovalPolicy>().Delete(policy);
                uow.Commit();
            }
        }

        #endregion

        /// <summary>
        /// Copies the input's fields onto a new ApprovalPolicy. The group selection goes through
        /// ConvertApprovalPolicyGroups and ends up in XmlConfiguration.
        /// </summary>
        private static ApprovalPolicy Convert(ApprovalPolicyInputModel item)
        {
            return new ApprovalPolicy
            {
                PolicyId = item.Id,
                PolicyName = item.Name,
                PolicyDescription = item.Description,
                GroupAdminApproval = item.GroupAdminApproval,
                XmlConfiguration = ConvertApprovalPolicyGroups(item)
            };//end approvalPolicy
        }
        private static string ConvertApprovalPolicyGroups(ApprovalPolicyInputModel item)
        {
            var xmlPolicyResult = string.Empty;
            // A null ApprovalGroupIds becomes an empty array, so ToArray is never called on null
            // and a policy with no groups still gets an XML document.
            var approvalGroupIds = item.ApprovalGroupIds != null ? item.ApprovalGroupIds.ToArray() : new Guid[0];
            // The policy name is written into the XML next to the group ids. For example, two
            // selected ids give a VrmGroup of two Guids.
            var vrmConfiguration = new VrmApprovalConfiguration
            {
                Name = item.Name,
                VrmGroup = approvalGroupIds.ToArray()
            };

            var serializer = new XmlSerializer(typeof(VrmApprovalConfiguration));
            // Serializes into memory with a StringWriter, and the whole XML document becomes the
            // returned string.
            using (var writer = new StringWriter(System.Globalization.CultureInfo.CurrentCulture))
            {
                serializer.Serialize(writer, vrmConfiguration);
                xmlPolicyResult = writer.ToString();
            }
            return xmlPolicyResult;
        }
    }
}
