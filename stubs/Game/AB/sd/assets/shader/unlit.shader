// stand-in shader source
Shader "Unlit/Texture"
{
}
