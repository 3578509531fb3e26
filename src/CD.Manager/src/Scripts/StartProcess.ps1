# Starts the manager again after Windows restart, with the arguments it was given.
param(
    [string]$filePath,
    [string]$argumentList,
    [string]$Verb
)

if ($Verb) {
    Start-Process -FilePath $filePath -ArgumentList $argumentList -Verb $Verb
}
else {
    Start-Process -FilePath $filePath -ArgumentList $argumentList
}
