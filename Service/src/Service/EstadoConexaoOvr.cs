namespace Service
{
    /// <summary>
    /// Estado da conexão TCP com o OVR.
    /// </summary>
    public enum EstadoConexaoOvr
    {
        Desconectado,
        Conectando,
        Conectado
    }
}
