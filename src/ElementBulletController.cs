/*
 * Recolors a magic bullet by element. Start runs ChangeBullet outside co-op, or when the shooter
 * has a UserController. ChangeBullet picks an index from the shooter's ElementUp status, then its
 * weapon element, and otherwise at random. That index selects a material from the element mesh for
 * the target mesh, swaps the attack's hit data and is stored as the element type.
 */
using UnityEngine;

using AttackId = System.Int32;

public class ElementBulletController : MagicBulletController
{
    private Refer.ElementType elementType;

    protected override  void Awake()
    {        
        base.Awake();
        gameObject.AddComponent<MaterialDisposer>();
    }


    protected override void Start()
    {
        base.Start();
        if (IsChangeBullet())
        {
            ChangeBullet();
        }
    }

    private bool IsChangeBullet()
    {
        // Outside co-op every bullet changes; in co-op only those whose shooter has a
        // UserController do.
        if (!Singleton<CoopManager>.IsValid()) return true;
        if (!Singleton<CoopManager>.I.IsCoop) return true;
        UserController controller = shooter.GetComponent<UserController>();
        if (controller != null) return true;
        return false;
    }

    private void ChangeBullet()
    {
        Transform element = FindRecursive(this.gameObject.transform, "element");
        if (element == null) return;
        MeshRenderer elementMeshRender = element.gameObject.GetComponent<MeshRenderer>();
        if (elementMeshRender == null) return;
        Material[] elementMaterials = elementMeshRender.materials;
        if (elementMaterials == null) return;
        // At least two materials are needed: the element mesh serves as the palette, and the
        // target mesh is the one that gets recolored.
        if (elementMaterials.Length <= 1) return;

        Transform target = FindRecursive(this.gameObject.transform, "target");
        if (target == null) return;
        MeshRenderer targetMeshRender = target.GetComponent<MeshRenderer>();
        if (targetMeshRender == null) return;

        int elementNum = 0;
        Character shooterChara = this.shooter as Character;
        CharacterStatusElementUp elementUp = null;

        if (shooterChara != null)
        {
            //属性上昇状態異常を判定
            if ((elementUp = shooterChara.GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp) != null)
            {
                //属性上昇状態異常を最優先に採用
                elementNum = (int)elementUp.GetElement();
            }
        }

        //属性上昇状態異常ではない
        if (elementUp == null)
        {
            // The weapon element wins unless it is NONE. Otherwise the index is random within [0,
            // material count), because the integer Random range excludes its upper bound.
            if (shooterChara != null && shooterChara.EquipWeapon != null && shooterChara.EquipWeapon.Element != Refer.ElementType.NONE)
            {
                //主人公または装備武器の場合は 装備武器で決定した属性を採用
                elementNum = (int)shooterChara.EquipWeapon.Element;

            }
            else
            {
                //　装備していない場合はランダム
                elementNum = UnityEngine.Random.RandomRange(0, elementMaterials.Length);
            }
        }

        // An index past the palette, such as element 4 with 3 materials, leaves the bullet
        // unchanged, including its hit data.
        if (elementMaterials.Length <= elementNum)
        {
            return;
        }

        if(attackCollision != null) {
            AttackId attackDataId = AttackId;
            AttackTable.Data data = AttackTable.Datas[attackDataId];

            // The attack's hit list is indexed by the same element number; if the list is shorter,
            // the original hit is kept.
            if(elementNum < data.hitDatas.Count) {
                var hit = data.hitDatas[elementNum];
                attackCollision.hit = hit;
            }
        }


        targetMeshRender.material = elementMaterials[elementNum];
        // The index doubles as the ElementType value, so the material order has to match the enum
        // order.
        this.elementType = (Refer.ElementType)elementNum;
    }

    static Transform FindRecursive(Transform transform, string name)
    {
        // The search is depth-first: each child is tested before its subtree, and the first match
        // in hierarchy order is returned, or null when there is none.
        foreach (Transform child in transform)
        {
            if (child.name == name)
            {
                return child;
            }

            Transform _ransform = FindRecursive(child, name);
            if (_ransform != null)
            {
                return _ransform;
            }
        }
        return null;
    }

}
