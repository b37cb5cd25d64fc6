[System.Serializable]
public class SkinSetting {
	public int m_id;
}
