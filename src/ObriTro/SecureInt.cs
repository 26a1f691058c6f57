namespace ObriTro
{
	/// <summary>
	/// An int kept XOR-masked in memory, so the plain value is not found by scanning. The default
	/// value reads as 0.
	/// </summary>
	public struct SecureInt
	{
		private static readonly System.Random s_random = new System.Random();
		private int m_masked;
		private int m_mask;

		public SecureInt(int value)
		{
			lock (s_random)
			{
				m_mask = s_random.Next(1, int.MaxValue);
			}
			m_masked = value ^ m_mask;
		}

		public static implicit operator int(SecureInt value)
		{
			return value.m_masked ^ value.m_mask;
		}

		public static implicit operator SecureInt(int value)
		{
			return new SecureInt(value);
		}

		public override string ToString()
		{
			return ((int)this).ToString();
		}
	}
}
