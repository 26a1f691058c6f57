/// <summary>
/// Remembers the latest BGM item and a single looping sound item. A new looping sound replaces the
/// previous one, and removing it sets the sound to null.
/// </summary>
public class VNSkipModeCache
{
	private VNItem currentBGM;

	private VNItem repeatingSound;

	public void changeBGM(VNItem item)
	{
		this.currentBGM = item;
	}

	public void addLoopingSound(VNItem item)
	{
		this.repeatingSound = item;
	}

	public void removeLoopingSound()
	{
		this.repeatingSound = null;
	}

	public VNItem getBGM()
	{
		return this.currentBGM;
	}

	public VNItem getLoopingSound()
	{
		return this.repeatingSound;
	}
}
