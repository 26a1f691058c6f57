/*
 * Two state machines. FSMManager keeps states in a fixed array indexed by id and applies each
 * change on its next Update. That Update ends the old state, begins the new one, then runs the
 * current state's Update each frame while tracking time and frame count within the state.
 * InstFSMManager keys states in a dictionary and switches at once inside ChangeState, calling exit
 * on the old state and enter on the new one, with no per-frame update. States derive from
 * FiniteState or InstFiniteState and override their virtual hooks.
 */
using System.Collections.Generic;
using UnityEngine;

public class FSMManager
{
    /// <summary>
    /// Fixed at construction: valid ids run from 0 to stateCount - 1 for adding, changing and
    /// lookup.
    /// </summary>
    private int m_iStateArraySize = 0;
    private FiniteState[] m_States;
    private float m_fStateTime;
    private int m_iStateClick;
    /// <summary>
    /// -1 means "no state yet" for Prev and Curr, and "no change pending" for Next.
    /// </summary>
    private static int m_iStateID_Invalid = -1;
    private int m_iStateID_Prev = m_iStateID_Invalid;
    private int m_iStateID_Curr = m_iStateID_Invalid;
    private int m_iStateID_Next = m_iStateID_Invalid;
    private FiniteState m_currentState;

    public FSMManager(int stateCount)
    {
        m_iStateArraySize = stateCount;
        m_States = new FiniteState[stateCount];
    }

    /// <summary>
    /// 添加状态
    /// </summary>
    /// <param name="finiteState"></param>
    public void AddState(FiniteState finiteState)
    {
        int id = finiteState.GetId();
        if (id < 0 || id >= m_iStateArraySize)
        {
            Debug.LogError("AddState Error: Invalid state ID");
            return;
        }
        // A second AddState with the same id replaces the earlier state.
        m_States[id] = finiteState;
    }

    /// <summary>
    /// 改变状态
    /// </summary>
    /// <param name="stateId"></param>
    public void ChangeState(int stateId)
    {
        if (stateId < 0 || stateId >= m_iStateArraySize)
        {
            Debug.LogError("ChangeState Error: Invalid state ID");
            return;
        }
        // Only records the target; if several calls come before the next Update, only the last one
        // takes effect.
        m_iStateID_Next = stateId;
    }

    public int GetCurrentStateId()
    {
        return m_iStateID_Curr;
    }

    public int GetPreviousStateId()
    {
        return m_iStateID_Prev;
    }

    public FiniteState GetCurrentState()
    {
        return GetState(m_iStateID_Curr);
    }

    public FiniteState GetState(int StateID)
    {
        if (StateID < 0 || StateID >= m_iStateArraySize)
        {
            return null;
        }
        return m_States[StateID];
    }

    public float GetStateTime()
    {
        return m_fStateTime;
    }

    public int GetStateClick()
    {
        return m_iStateClick;
    }

    /// <summary>
    /// Order matters. Time and tick advance first; a pending change then resets them to 0 and 1;
    /// then the current state updates. A state entered this frame gets BeginState and Update in the
    /// same frame, with GetStateClick reading 1, then 2 and 3 on later frames. At least one
    /// ChangeState to an added state must come before the first Update, since the current state is
    /// used here without a null check.
    /// </summary>
    public void Update()
    {
        m_fStateTime += Time.deltaTime;
        m_iStateClick++;

        if (m_iStateID_Next != m_iStateID_Invalid)
        {
            if (m_currentState != null)
            {
                m_currentState.EndState();
            }
            m_iStateID_Prev = m_iStateID_Curr;
            m_iStateID_Curr = m_iStateID_Next;

            m_currentState = m_States[m_iStateID_Next];
            m_currentState.BeginState();

            m_fStateTime = 0f;
            m_iStateClick = 1;
            m_iStateID_Next = m_iStateID_Invalid;
        }

        m_currentState.Update();
    }
}
/// <summary>
/// Base state for FSMManager. Its id must match the array slot it is added to, and its hooks do
/// nothing unless overridden.
/// </summary>
public class FiniteState
{
    protected FSMManager m_FSM;
    protected int m_iId = -1;

    public FiniteState(int id, FSMManager FSM)
    {
        m_iId = id;
        m_FSM = FSM;
    }

    public virtual void BeginState()
    {

    }

    public virtual void Update()
    {

    }

    public virtual void EndState()
    {

    }

    public int GetId()
    {
        return m_iId;
    }
}
/// <summary>
/// 模型的状态机实例
/// </summary>
public class InstFSMManager
{
    private int m_iStateArraySize = 0;
    
    private Dictionary<int, InstFiniteState> m_stateIDMap;
    
    private static int m_iStateID_Invalid = -1;
    private int m_iStateID_Prev = m_iStateID_Invalid;
    private int m_iStateID_Curr = m_iStateID_Invalid;
    private int m_iStateID_Next = m_iStateID_Invalid;
    private InstFiniteState m_currentState;

    public InstFSMManager(int stateCount)
    {
        m_iStateArraySize = stateCount;
        m_stateIDMap = new Dictionary<int, InstFiniteState>();
        m_currentState = null;
    }
    public InstFSMManager()
    {
        m_stateIDMap = new Dictionary<int, InstFiniteState>();
        m_currentState = null;
    }



    /// <summary>
    /// 添加状态
    /// </summary>
    /// <param name="finiteState"></param>
    public void AddState(InstFiniteState finiteState)
    {
        int id = finiteState.GetId();
        // Negative and already-used ids are refused, so the first state added for an id is kept;
        // FSMManager instead overwrites.
        if (id < 0 || m_stateIDMap.ContainsKey( id) )
        {
            Debug.LogError("[ERROR]InstFSMManager->AddState Error: Invalid state ID " + id);
            return;
        }
        
        m_stateIDMap.Add( id, finiteState);
    }

    /// <summary>
    /// 改变状态
    /// </summary>
    /// <param name="stateId"></param>
    public void ChangeState(int stateId)
    {
        if (stateId < 0 )
        {
            Debug.LogError("[ERROR]InstFSMManager->ChangeState Error: Invalid state ID " + stateId);
            return;
        }

        m_iStateID_Next = stateId;

        // Switches at once when the id is registered. A non-negative id that isn't registered
        // changes nothing and logs nothing. Changing to the current id exits and re-enters that
        // state.
        if (m_iStateID_Next != m_iStateID_Invalid && m_stateIDMap.ContainsKey( m_iStateID_Next) )
        {

            if (m_currentState != null)
            {
                m_currentState.onExitState();
            }
            m_iStateID_Prev = m_iStateID_Curr;
            m_iStateID_Curr = m_iStateID_Next;

            m_currentState = m_stateIDMap[m_iStateID_Next];

            m_currentState.onEnterState();
            
            m_iStateID_Next = m_iStateID_Invalid;
        }
    }

    public int GetCurrentStateId()
    {
        return m_iStateID_Curr;
    }
    public int GetPreviousStateId()
    {
        return m_iStateID_Prev;
    }


    public InstFiniteState GetCurrentState()
    {
        return GetState(m_iStateID_Curr);
    }

    //找不到带默认返回值为空
    public InstFiniteState GetState(int StateID)
    {
        // Returns null for negative or unregistered ids, including -1 before any state has been
        // entered.
        if( StateID <0 || m_stateIDMap.ContainsKey(StateID)==false)
        {
            return null;
        }
        return m_stateIDMap[StateID];
    }

}
/// <summary>
/// 进入某个状态所需要执行的逻辑
/// </summary>
public class InstFiniteState
{
    protected InstFSMManager m_FSM;
    protected int m_iId = -1;

    public InstFiniteState(int id, InstFSMManager FSM)
    {
        m_iId = id;
        m_FSM = FSM;
    }

    /// <summary>
    /// Called by InstFSMManager.ChangeState on the state being entered, after the previous state's
    /// onExitState.
    /// </summary>
    public virtual void onEnterState()
    {

    }
    public virtual void onExitState()
    {
    }

    public virtual void EndState()
    {

    }

    public int GetId()
    {
        return m_iId;
    }
}
