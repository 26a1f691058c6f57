/*
 * Runs a chain of tasks in which each link, a TreeNodeTask, wraps one task and may carry a branch
 * task. TreeTask starts the first node. Whenever the current node's task finishes, it starts that
 * node's branch and the next node together, so a branch runs alongside the following trunk. Parent
 * links join a node to the one before it when that one had a branch, and the run loops use them to
 * pause, resume, kill and wait for those branches. Start picks one of two loops: advance as soon
 * as the node's task ends, or also wait for its parent's branch.
 */
using UnityEngine;
using System.Collections;
using ObriTro;

/// <summary>
/// Delegates running state, pausing and killing to the wrapped m_task. The links to other nodes are
/// followed only by startNextTree, the children helpers and TreeTask.
/// </summary>
public class TreeNodeTask : Task
{
	private TreeNodeTask m_parent;
	private TreeNodeTask m_trunk;
	private Task m_branch;
	private Task m_task;

	public TreeNodeTask (MonoBehaviour monoClass)
	{
		m_task = new Task(monoClass);
		m_trunk = null;
		m_branch = null;
		m_parent = null;
	}

	public TreeNodeTask (MonoBehaviour monoClass, IEnumerator coroutine)
	{
		m_task = new Task(monoClass, coroutine);
		m_trunk = null;
		m_branch = null;
		m_parent = null;
	}

	public TreeNodeTask (Task task)
	{
		m_task = task;
		m_trunk = null;
		m_branch = null;
		m_parent = null;
	}

	public override UnityEngine.Coroutine UntilDone
	{
		get{ return m_task.UntilDone; }
	}

	public override IEnumerator coroutine
	{
		get{ return m_task.coroutine; }
		set{ m_task.coroutine = value; }
	}

	public override MonoBehaviour monoClass
	{
		get { return m_task.monoClass; }
		set { m_task.monoClass = value; }
	}

	public override bool Running
	{ 
		get { return m_task.Running; }
	}
	
	public override bool Paused
	{ 
		get { return m_task.Paused; }
	}

	public TreeNodeTask nextTrunk
	{
		get { return m_trunk; }
		set { m_trunk = value; }
	}
	
	public Task nextBranches
	{
		get { return m_branch; }
		set { m_branch = value; }
	}
		
	public TreeNodeTask parent
	{
		get { return m_parent; }
		set { m_parent = value; }
	}

	/// <summary>
	/// Returns this node's own wrapped task, not the next node held in nextTrunk.
	/// </summary>
	public Task trunk
	{
		get { return m_task; }
		set{ m_task = value; }
	}

	public override void Start ()
	{
		m_task.Start ();
	}

	public override IEnumerator StillRunning ()
	{
		while (m_task.Running)
		{
			yield return null;
		}
	}


	public override void Pause ()
	{
		m_task.Pause ();
	}

	public override void UnPause()
	{
		m_task.UnPause();
	}

	
	public override void Kill ()
	{
		m_task.Kill();
	}
	
	public override void Kill (float delayInSeconds)
	{
		m_task.Kill(delayInSeconds);
	}


	public void setParent (TreeNodeTask task)
	{
		m_parent = task;
	}

	public void setParent (Task task)
	{
		TreeNodeTask newNode = new TreeNodeTask (task);
		m_parent = newNode;
	}

	public void setParent (IEnumerator coroutine)
	{
		TreeNodeTask newNode = new TreeNodeTask (m_monoClass, coroutine);
		m_parent = newNode;
	}								
	
	public void setNextTrunk (TreeNodeTask task)
	{
		m_trunk = task;
	}							

	public void setNextTrunk (Task task)
	{
		TreeNodeTask newNode = new TreeNodeTask (task);
		m_trunk = newNode;
	}

	public void setNextTrunk (IEnumerator coroutine)
	{
		TreeNodeTask newNode = new TreeNodeTask (m_monoClass, coroutine);
		m_trunk = newNode;
	}							
		
	public void addNextBranch (Task task)
	{
		m_branch = task;
	}	
		
	public void addNextBranch (IEnumerator coroutine)
	{
		m_branch = new Task (m_monoClass, coroutine);
	}


	public void pauseChildren ()
	{
		if (m_trunk != null)
		{
			m_trunk.Pause ();
		}

		if (m_branch != null)
		{
			m_branch.Pause ();
		}
	}

	public void unPauseChildren()
	{
		if (m_trunk != null)
		{
			m_trunk.UnPause();
		}
		
		if (m_branch != null)
		{
			m_branch.UnPause();
		}
	}

	/// <summary>
	/// Starts the branch before the next node, in the same frame. It returns the next node, or null
	/// at the end of the chain, so the caller can move to it.
	/// </summary>
	public TreeNodeTask startNextTree ()
	{
		if (m_branch != null)
		{
			m_branch.Start();
		}
		if (m_trunk != null)
		{
			m_trunk.Start();
		}
		return m_trunk;
	}

}


public class TreeTask : Task
{
	private TreeNodeTask m_currentTrunk;
	private TreeNodeTask m_tipTrunk;
	private bool m_isTrunkRunning;
	private bool m_runNextTrunkUntilAllBranchesFinished;

	public TreeTask (MonoBehaviour monoClass, bool runNextTrunkUnitlAllBranchesFinishe = false) : base (monoClass)
	{
		m_currentTrunk = null;
		m_tipTrunk = null;
		m_runNextTrunkUntilAllBranchesFinished = runNextTrunkUnitlAllBranchesFinishe;
	}
	
	public TreeNodeTask currentTrunk
	{
		get { return m_currentTrunk; }
	}

	public TreeNodeTask tipTrunk
	{ 
		get { return m_tipTrunk; }
	}

	public bool isTrunkRunning
	{
		get {return m_isTrunkRunning;}
	}

	public bool isEmpty
	{
		get { return (m_currentTrunk == m_tipTrunk && m_tipTrunk == null); }
	}

	/// <summary>
	/// Each access starts a coroutine that waits until the trunk flag clears. In the default mode
	/// that can happen while branches still run, before the task itself ends.
	/// </summary>
	public Coroutine UntilTrunkDone
	{
		get { return m_monoClass.StartCoroutine(trunkStillRunning()); }
	}

	/// <summary>
	/// Walks parent links upward and acts on each parent's branch. The walk stops at the first node
	/// without a parent, so it covers only a run of consecutive nodes that had branches.
	/// </summary>
	private void pauseAllBranches(TreeNodeTask currentTrunk)
	{
		for(TreeNodeTask node = currentTrunk; node.parent != null; node = node.parent)
		{
			node.parent.nextBranches.Pause();
		}
	}

	private bool unPauseAllBranches(TreeNodeTask currentTrunk)
	{
		bool anyBranchRunning = false;
		for(TreeNodeTask node = currentTrunk; node.parent != null; node = node.parent)
		{
			node.parent.nextBranches.UnPause();	
			if (node.parent.nextBranches.Running)
			{
				anyBranchRunning = true;
			}
		}

		return anyBranchRunning;
	}

	private void killAllBranches(TreeNodeTask currentTrunk)
	{
		for(TreeNodeTask node = currentTrunk; node.parent != null; node = node.parent)
		{
			node.parent.nextBranches.Kill();
		}
	}

	private bool isSiblinRunning(TreeNodeTask node)
	{
		return (m_currentTrunk.parent != null && m_currentTrunk.parent.nextBranches.Running);
	}

	

	private IEnumerator trunkStillRunning()
	{
		while (m_isTrunkRunning)
		{
			yield return null;
		}
	}


	/// <summary>
	/// Default mode: each frame mirrors the tree's paused state onto the current node and every
	/// branch above it. Once the node's task has ended and the tree is not paused, the loop moves
	/// to the next node through startNextTree. At the last node it clears the trunk flag and keeps
	/// looping only while some branch above still runs. For example, with A carrying branch b and
	/// then B: when A ends, b and B start, and after B ends the tree runs on until b ends.
	/// </summary>
	private IEnumerator doTaskWaitUnitlTrunkFinished()
	{
		if(m_currentTrunk == null)
		{
			m_isTrunkRunning = false;
			m_running = false;
			yield break;
		}

		m_currentTrunk.Start ();
		
		while (m_running)
		{
			if (m_currentTrunk.Running)
			{	
				if (m_paused)
				{
					m_currentTrunk.Pause();
					pauseAllBranches(m_currentTrunk);
				}
				else
				{
					m_currentTrunk.UnPause();
					unPauseAllBranches(m_currentTrunk);
				}	
			}
			else if(m_paused)
			{
				pauseAllBranches(m_currentTrunk);
			}
			else
			{
				bool anyBranchRunning = unPauseAllBranches(m_currentTrunk);
				
				if(m_currentTrunk.nextTrunk != null)
				{
					m_currentTrunk = m_currentTrunk.startNextTree();
				}
				else
				{
					m_running = anyBranchRunning;
					m_isTrunkRunning = false;
				}
			}
			
			yield return null;
		}

		// After a kill ends the loop, the current node and every branch above it are killed.
		if (m_wasKilled)
		{
			m_currentTrunk.Kill();
			killAllBranches(m_currentTrunk);
			m_isTrunkRunning = false;
			yield return null;
		}
	}

	/// <summary>
	/// Stays on a node while it or its parent's branch is running. Once both have finished, unless
	/// paused, it moves to the next trunk or ends.
	/// </summary>
	private IEnumerator doTaskWaitUnitlAllFinished()
	{
		if (m_currentTrunk == null)
		{
			m_isTrunkRunning = false;
			m_running = false;
			yield break;
		}
		
		m_currentTrunk.Start ();
	
		while (m_running)
		{
			// isSiblinRunning looks only at the direct parent's branch, so in this mode pause,
			// resume and kill reach that one branch and not those further up.
			if (m_currentTrunk.Running || isSiblinRunning(m_currentTrunk))
			{	
				if (m_paused)
				{
					m_currentTrunk.Pause();
					if(m_currentTrunk.parent != null)
					{	
						m_currentTrunk.parent.nextBranches.Pause();
					}

				}
				else
				{
					m_currentTrunk.UnPause();
					if(m_currentTrunk.parent != null)
					{	
						m_currentTrunk.parent.nextBranches.UnPause();
					}
				}	
			}
			else 
			{
				if(m_paused)
				{
					
				}
				else if(m_currentTrunk.nextTrunk != null)
				{
					m_currentTrunk = m_currentTrunk.startNextTree();
				}
				else
				{
					m_running = false;
					m_isTrunkRunning = false;
				}
			}
			yield return null;
		}

		if (m_wasKilled)
		{
			m_currentTrunk.Kill();
			if(m_currentTrunk.parent != null)
			{
				m_currentTrunk.parent.nextBranches.Kill();
			}
			m_isTrunkRunning = false;
			yield return null;
		}
	}
	
	/// <summary>
	/// Sets both running flags before launching the loop on m_monoClass; the flag given to the
	/// constructor picks which loop runs.
	/// </summary>
	public override void Start()
	{
		m_running = true;
		m_isTrunkRunning = true;
		if (m_runNextTrunkUntilAllBranchesFinished)
		{
			m_monoClass.StartCoroutine(doTaskWaitUnitlAllFinished());
		}
		else
		{
			m_monoClass.StartCoroutine(doTaskWaitUnitlTrunkFinished());
		}
	}

	/// <summary>
	/// Appends at the tip. When the tip has a branch it becomes the new node's parent, so that
	/// branch is paused, killed and waited for with the tree.
	/// </summary>
	public void addNode(TreeNodeTask node)
	{
		if (node == null)
		{
			return;
		}

		if (isEmpty)
		{
			m_currentTrunk = node;
			m_tipTrunk = node;
		}
		else
		{
			if (m_tipTrunk.nextBranches != null)
				node.setParent(m_tipTrunk);
			m_tipTrunk.setNextTrunk(node);
			m_tipTrunk = node;
		}
	}

	/// <summary>
	/// Wraps the coroutine in a new Task and node. A branch given here becomes the new node's
	/// branch, so the node appended after it gets this node as its parent.
	/// </summary>
	public void addNode(IEnumerator coroutine, Task branch = null)
	{
		if (coroutine == null)
		{
			return;
		}

		TreeNodeTask newNode = new TreeNodeTask(new Task(m_monoClass, coroutine));
		if (branch!=null)
		{
			newNode.nextBranches = branch;
		}

		if (newNode == null)
		{
			return;
		}
		
		if (isEmpty)
		{
			m_currentTrunk = newNode;
			m_tipTrunk = newNode;
		}
		else
		{
			if (m_tipTrunk.nextBranches != null)
				newNode.setParent(m_tipTrunk);
			m_tipTrunk.setNextTrunk(newNode);
			m_tipTrunk = newNode;
		}
	}

	/// <summary>
	/// Links the other tree's nodes by reference after the tip, or adopts them when this tree is
	/// empty. Unlike addNode it sets no parent link, and a null tree is ignored.
	/// </summary>
	public void addTree(TreeTask tree)
	{
		if (tree == null)
		{
			return;
		}

		if (isEmpty)
		{
			m_currentTrunk = tree.currentTrunk;
			m_tipTrunk = tree.tipTrunk;
		}
		else
		{
			m_tipTrunk.setNextTrunk(tree.currentTrunk);
			m_tipTrunk = tree.tipTrunk;
		}
	}
}
