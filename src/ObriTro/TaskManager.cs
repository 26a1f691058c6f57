/*
 * A service type with no members of its own, reachable through Service.Get.
 */
namespace ObriTro {
	public class TaskManager : CSingleton {

	}
}
