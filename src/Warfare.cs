// Some game states import this namespace; nothing in it is used yet.
namespace Warfare
{
}
