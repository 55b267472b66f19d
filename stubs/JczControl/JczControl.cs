// Replacement for the JczControl control library, which no registry serves. JczEntMgr names the
// namespace only; the controls' members (JPropertyGrid …) come in the other files of this folder.
namespace JczControl
{
}
