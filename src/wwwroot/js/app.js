// The browser functions that the client calls through IJSRuntime.

// Offers the bytes (base64) as a file download with the given name.
function saveAsFile(filename, base64) {
    const link = document.createElement("a");
    link.download = filename;
    link.href = "data:application/octet-stream;base64," + base64;
    document.body.appendChild(link);
    link.click();
    document.body.removeChild(link);
}

// Reloads the app, so that it starts again in the language just chosen.
function reloadPage() {
    location.reload();
}

// Keeps the chosen language on every input the page adds, so that the browser's own
// date and number pickers speak it too.
let inputObserver = null;
function observeDOMForInputChanges(lang) {
    const language = lang || "es-ES";
    const tag = root => root.querySelectorAll && root.querySelectorAll("input").forEach(i => i.setAttribute("lang", language));
    document.documentElement.setAttribute("lang", language.substring(0, 2));
    tag(document);
    disconnectObserver();
    inputObserver = new MutationObserver(mutations => mutations.forEach(m => m.addedNodes.forEach(n => {
        if (n.nodeName === "INPUT") n.setAttribute("lang", language); else tag(n);
    })));
    inputObserver.observe(document.body, { childList: true, subtree: true });
}

function disconnectObserver() {
    if (inputObserver) {
        inputObserver.disconnect();
        inputObserver = null;
    }
}
