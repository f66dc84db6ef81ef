/// <summary>
/// GET 路由（NetworkingService.GetData）。m_getRouteDict 为空，游戏中没有 GET 路由。
/// </summary>
public enum RemoteGetRoute
{
}
