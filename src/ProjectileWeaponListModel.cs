/*
 * Response model holding a list of projectile weapons; the list starts empty.
 */
using System.Collections.Generic;

public class ProjectileWeaponListModel : BaseModel
{
	public List<GlobalDataManager.ProjectileWeapon> pw = new List<GlobalDataManager.ProjectileWeapon>();
}
