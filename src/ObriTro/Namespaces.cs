// Namespaces that some scripts import but that hold nothing the game uses.
namespace ObriTro.UI { }
namespace Zero { }
namespace BELRENEXEditor { }
