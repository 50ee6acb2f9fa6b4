using WellaNor.Repository.RepositoryModel;
using WellaNor.Cdk.Tooling.Model;

namespace WellaNor.Cdk.Tooling.Services {
	/// <summary>
	/// Service to create, delete and manage skills
	/// </summary>
	public interface ISkillService {
		/// <summary>
		/// Creates the skill.
		/// </summary>
		/// <param name="skillName">Name of the skill.</param>
		/// <returns></returns>
		Skill CreateSkill(string skillName);

		/// <summary>
		/// Creates the skill.
		/// </summary>
		/// <param name="skillName">Name of the skill.</param>
		/// <param name="httpRepositoryRoot">The HTTP repository root.</param>
		/// <returns></returns>
		Skill CreateSkill(string skillName, string httpRepositoryRoot);

		/// <summary>
		/// Deletes the skill.
		/// </summary>
		/// <param name="skillName">Name of the skill.</param>
		/// <param name="httpRepositoryRoot"></param>
		void DeleteSkill(string skillName, string httpRepositoryRoot);

		/// <summary>
		/// Deletes the skill.
		/// </summary>
		/// <param name="skillName">Name of the skill.</param>
		void DeleteSkill(string skillName);

		/// <summary>
		/// Deletes the specified skill.
		/// </summary>
		/// <param name="skill">The skill.</param>
		void DeleteSkill(Skill skill);

		/// <summary>
		/// Deletes the specified skill.
		/// </summary>
		/// <param name="skill">The skill.</param>
		/// <param name="httpRepositoryRoot"></param>
		void DeleteSkill(Skill skill, string httpRepositoryRoot);

		/// <summary>
		/// Updates the skills.
		/// </summary>
		void UpdateSkills(SkillViewItemCollection skills);
	}
}
