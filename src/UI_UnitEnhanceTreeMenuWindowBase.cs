/*
 * The shared base for the enhance-tree stat windows. It holds the unit, the card details and the
 * list of rows, and its preview calls restore every row to its normal look. It also declares a
 * small state base whose context runs OnExit on the old state and OnEnter on the new one whenever
 * State is assigned.
 */
using UnityEngine;

using System.Collections.Generic;

public class UI_UnitEnhanceTreeMenuWindowBase : MonoBehaviour 
{
	public UnitModel.Param							unit;
	public DeckUserCardDetailModel.CardDetail		cardDetail;
	public UI_UnitEnhanceTreeMenu					parentMenu;
	/// <summary>
	/// Each subclass indexes this list by its own enum, so the row order must match that enum.
	/// </summary>
	public List<UI_UnitEnhanceTreeMenuParameter>	parameters	= new List<UI_UnitEnhanceTreeMenuParameter>();

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	protected void PreviewReset()
	{
		// Restores each row: white value, original position, current label shown, add label
		// emptied and hidden.
		foreach(var parameter in parameters)
		{
			parameter.currentValue.color = Color.white;
			parameter.currentValue.transform.localPosition = Vector3.zero;
			parameter.currentValue.gameObject.SetActive(true);
			parameter.addValue.text = string.Empty;
			parameter.addValue.gameObject.SetActive(false);
		}
	}

	public virtual void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		PreviewReset();
	}

    public virtual void PreviewOn(int exceedNum,SkillTreeListModel.ExceedAddParam exceed)
    {
        PreviewReset();
    }

	public virtual void PreviewOff()
	{
		PreviewReset();
	}

    #region Drag
    private void OnDrag(UIButtonDragMessage msg)
    {
    }
    #endregion
}

//!
//! ステートの基底クラス
//!
public abstract class UIInnState{
    //!
    //! ステートへ遷移時に呼び出される
    //!
    public virtual void OnEnter (){}

    /// <summary>
    /// Called each tick by whatever drives the state. The context below never calls it.
    /// </summary>
    public virtual void Update (){}

    //!
    //! ステートから抜けるときに呼び出される
    //!
    public virtual void OnExit (){}
};

//!
//! ステート管理クラス
//!
public class UIInnStateContext<T> where T : UIInnState , new(){
    //!
    //! ステートを取得
    //!
    public T State {
        get{
            return state;
        }

        set{
            // Null states are skipped on both sides. Assigning the same instance again calls its
            // OnExit and then its OnEnter.
            if (state != null){
                state.OnExit();
            }
            state = value;
            if (state != null){
                state.OnEnter();
            }
        }
    }

    //!
    //! 状態
    //!
    private T state;
};
