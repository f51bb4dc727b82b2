/// <summary>
/// Stores and reads string values by key and reports pending updates.
/// </summary>
public interface CloudInterface {

	void setCloudValue(string key, string value);

	string cloudValue(string key);

	bool hasCloudUpdates();
}
