// Namespaces that only using directives name (JEventChecker, SpaceShipNetworking, Destroyable, Detectable, Detector).
namespace J.RadarEvent { }
namespace J.RadarEvent.ActiveEvent { }
namespace Frag.MatchMaking { }
