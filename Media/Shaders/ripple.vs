uniform extern float4x4 worldViewProj : WORLDVIEWPROJECTION;
uniform extern float appTime;

// Raises each grid vertex by a sine wave that runs outward from the centre as time passes.
float4 Ripple( float4 position : POSITION ) : POSITION
{
    position.z = 0.1 * sin( 4 * length( position.xy ) - 2 * appTime );
    return mul( position, worldViewProj );
}
