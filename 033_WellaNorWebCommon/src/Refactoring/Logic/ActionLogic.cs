/*
 * Implements the IBaseLogic contract for user action models but supports none of it: every read
 * and write method throws NotSupportedException, so callers get no data through this class.
 */
using System;
using System.Collections.Generic;
using WellaNor.Web.Common.Refactoring.Models;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    public class ActionLogic : IBaseLogic<UserActionViewModel, UserActionInputModel>
    {
        /// <summary>
        /// The tasks arguments are ignored, and the call throws before doing any work.
        /// </summary>
        public IEnumerable<UserActionViewModel> GetAll(params string[] tasks)
        {
            throw new NotSupportedException();
        }

        public UserActionViewModel GetById(object id)
        {
            throw new NotSupportedException();
        }

        public void Create(UserActionInputModel item)
        {
            throw new NotSupportedException();
        }

        public void Update(UserActionInputModel item)
        {
            throw new NotSupportedException();
        }

        public void Delete(UserActionInputModel item)
        {
            throw new NotSupportedException();
        }
    }
}
