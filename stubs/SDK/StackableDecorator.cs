// Stand-in for the StackableDecorator inspector add-on: src/ only imports its namespace.
namespace StackableDecorator { class Imported { } }
